namespace CortexTools3
{
    using System.Reflection;
    using System.Threading;
    using System.Windows;
#pragma warning disable SA1649 // File name should match first type name
    using Bravilio.Mvvm.Domain;
    using ResourceLibrary.LocalResources;
#pragma warning restore SA1649 // File name should match first type name

#pragma warning disable CA1506 // Avoid excessive class coupling
#pragma warning disable SA1313
    /// <summary>
    /// Interaction logic for AboutWindow.xaml.
    /// </summary>
    public partial class AboutWindow : Window
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AboutWindow"/> class.
        /// </summary>
        public AboutWindow()
        {
            // The culture name comes from whatever the opening thread already uses, so the lines
            // below re-apply it rather than choose a new language.
            var language = Thread.CurrentThread.CurrentCulture.Name;

            /// Instantiate component language thread
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(language);
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language);

            // Setting Current Language for All threads
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo(language);
            // Making it the default for every thread means threads started later use the same
            // language as this window.
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = new System.Globalization.CultureInfo(language);

            // Text is assigned only after InitializeComponent, because the named elements are
            // created while the XAML loads.
            this.InitializeComponent();

            this.Title = ResourceLibrary.Brand.Properties.Resources.AboutWindowTitle;
            // Set the text strings to the main application name, version, etc.
            this.ProductName.Text = Assembly.GetExecutingAssembly().GetName().Name + "™";

            var resources = this.Resources.MergedDictionaries;

            this.ProductVersion.Text = ResourceLibrary.Brand.Properties.Resources.Version + " " + Assembly.GetExecutingAssembly().GetName().Version!.ToString();
            this.DriverVersion.Text = AboutWindowRes.CodeUtil2Driver + ":";
            this.DriverVersion2.Text = CodeDevice.GetDriverVersion();

            var copyright = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
            this.Copyright.Text = copyright.Length == 0 ? string.Empty : ((AssemblyCopyrightAttribute)copyright[0]).Copyright + ".";
            this.Copyright.Text = this.Copyright.Text.Replace("Copyright", AboutWindowRes.Copyright);

            this.ThirdPartyLicenseL1.Text = ResourceLibrary.Brand.Properties.Resources.IncludeDataMatrixEncoderLicense;
            this.ThirdPartyLicenseL2.Text = ResourceLibrary.Brand.Properties.Resources.SeeLicenseText;
            this.ProductDescription.Visibility = Visibility.Collapsed;
        }

        // Handles OK button click by closing the window
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it and hands true
            // back to the caller.
            this.DialogResult = true;
        }
    }
}
