namespace CortexTools3
{
    using System;

    /// <summary>
    /// The program's entry.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args) => CortexTools.MainEntryPoint(args);
    }
}
