namespace Bravilio.Mvvm.Domain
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

        /// <summary>
        /// Parses a version string the way <see cref="VersionExtensionMethod"/> does.
        /// </summary>
        public static Version ToVersion(this string strVersion)
        {
            return new Version().VersionExtensionMethod(strVersion);
        }
    }
}
