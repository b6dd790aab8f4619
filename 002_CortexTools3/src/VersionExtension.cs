namespace CortexTools3
{
    using System;
    using System.Linq;

    /// <summary>
    /// Version Extension.
    /// </summary>
    public static class VersionExtension
    {
        public static Version VersionExtensionMethod(this Version objVersion, string strVersion)
        {
            // If there are no dots, default to 0
            if (!strVersion.Contains("."))
            {
                return new Version(int.Parse(strVersion), 0);
            }

            // Some times there is an extra version of a mistake that filemajor gives in rev number
            if (strVersion.Split('.').Count() > 4)
            {
                strVersion = strVersion.Remove(strVersion.LastIndexOf('.'));
            }

            return new Version(strVersion);
        }
    }
}
