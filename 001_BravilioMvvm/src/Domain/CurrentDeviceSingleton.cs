namespace Bravilio.Mvvm.Domain
{
    /// <summary>
    /// The reader the program works with now, shared by the views.
    /// </summary>
    public class CurrentDeviceSingleton
    {
        public static CodeDevice Single { get; set; }

        /// <summary>
        /// True when the firmware at the server is newer than the current reader's.
        /// </summary>
        public static bool VersionAtServerNewer { get; set; }
    }
}
