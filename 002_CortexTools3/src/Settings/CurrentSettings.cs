namespace CortexTools3.Settings
{
    using ResourceLibrary;

    /// <summary>
    /// The settings the main window works with: the program's name, whether it runs a test, and
    /// the saved position of the image properties window.
    /// </summary>
    public class CurrentSettings
    {
        public string ProjectName { get; set; }

        public bool Testing { get; set; }

        public double ImagePropertiesLeft => AppSettings.Default.ImagePropertiesLeft;
    }
}
