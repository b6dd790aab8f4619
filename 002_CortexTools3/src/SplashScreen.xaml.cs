/*
 * Provides a splash window that is either shown or closed on demand; when shown, it may also
 * display the platform's native splash image from an embedded resource. The resource assembly and
 * location come from the second constructor, otherwise the assembly holding CortexTools and an
 * empty location are used.
 */
#pragma warning disable CA1501, SA1402, CA1819, CA1506, SA1313, SA1601
namespace CortexTools3
{
    using System;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using Bravilio.Mvvm.Device;


    /// <summary>
    /// Interaction logic for SplashScreen.xaml.
    /// </summary>
    public partial class SplashScreen : Window
    {
        private Assembly assemblyToUse = Assembly.GetAssembly(typeof(CortexTools));
        private string locationOfBackground = string.Empty;

        public SplashScreen()
        {
            this.InitializeComponent();
        }

        public SplashScreen(Assembly resourceAssembly, string resourceLocation)
            : this()
        {
            this.assemblyToUse = resourceAssembly;
            this.locationOfBackground = resourceLocation;
        }

        /// <summary>
        /// Shows this instance.
        /// </summary>
        /// <param name="alreadyOpenFinish">Whether the splash screen is known to be being displayed.</param>
        /// <param name="waitForTime">The amount of time to add to animation.</param>
        public void Show(bool alreadyOpenFinish, TimeSpan waitForTime)
        {
            // Passing true closes this window instead of showing it, so the same method also ends
            // the splash.
            if (alreadyOpenFinish)
            {
                this.Close();
                GC.Collect();
            }
            else
            {
                this.Show();

                DispatcherTimer timer = new (DispatcherPriority.Background, Application.Current.Dispatcher)
                {
                    Interval = waitForTime,
                };
                timer.Start();

                DefaultDeviceFactory comm = new ();
                // The native splash image appears only when the device factory reports more than
                // two items, after a 1.5 second pause that blocks the calling thread.
                if (comm.GetFakeItemsCommModeUSBKeyboardCount() > 2)
                {
                    Thread.Sleep(1500);
                    System.Windows.SplashScreen splashScreen = new (this.assemblyToUse, this.locationOfBackground);
                    // autoClose is false and topMost is true, so the image stays above other
                    // windows until Close is called on the next line.
                    splashScreen.Show(false, true);
                    // The fade uses only the milliseconds component of waitForTime: a wait of 2.5
                    // seconds gives a 500 ms fade.
                    splashScreen.Close(TimeSpan.FromMilliseconds(waitForTime.Milliseconds));
                }
            }
        }
    }
}
