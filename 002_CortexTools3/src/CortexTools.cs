namespace CortexTools3
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using Bravilio.Mvvm.Services;
    using ResourceLibrary;
    using SingleInstanceCore;
    using SingleInstanceApp = SingleInstanceCore.SingleInstance;

    /// <summary>
    /// app.xaml is the main entry point for the CortexTools application.
    /// </summary>
    public partial class CortexTools : Application, ISingleInstance
    {
        /// <summary>
        /// Enumerates the exit codes that the application can return.
        /// </summary>
        public enum ApplicationExitCode
        {
            /// <summary>
            /// The application succeeded at whatever it was supposed to do during its session.
            /// </summary>
            Success = 0,

            /// <summary>
            /// The application UI failed at whatever it was supposed to do during its session.
            /// </summary>
            Failure = 1,

            /// <summary>
            /// The application failed to write its log file. Most likely sign of an environment that can't persist anything.
            /// </summary>
            CantWriteToApplicationLog = 2,

            /// <summary>
            /// The application failed to persist its state for reuse during its next run.
            /// </summary>
            CantPersistApplicationState = 3
        }

        private const string Unique = "92E0F1E5-93AB-4755-BCB6-052514283ADC";

        /// <summary>
        /// Defines the min and max durations that the program's splash screen will be displayed.
        /// </summary>
        /// <remarks>
        /// These times were determined after running Stopwatch against a wide range of test scenarios.
        /// They establish boundaries that provide the following user experiences:
        /// 1. Local instance - display for the minimum time
        /// 2. RDP instance running on the same subnet - display for the normal expected amount of time
        /// 3. RDP instance running off the company's network - display until the system is ready
        /// </remarks>
        /// <see cref="http://stackoverflow.com/questions/10138964/stopwatch-measured-time-is-surprisingly-inconsistent"/>
        private const int MINIMUM_SPLASH_TIME = 1750;

        /// <summary>
        /// Defines the maximum amount of time that the system should if systems (like analytics) takes a long time to complete.
        /// </summary>
        /// <remarks>See MINIMUM_SPLASH_TIME for details on the determination of the min and max values used herein.</remarks>
        private const int MAXIMUM_SPLASH_TIME = 5000;

        /// <summary>
        /// This is the Win32 WM_CLOSE message code passed to SendMessage.
        /// </summary>
        private const int WM_CLOSE = 0x0010;

        /// <summary>
        /// Defines an ID, unique to this application, by which it can identify itself as already running.
        /// </summary>
        private readonly string Id = "92E0F1E5-93AB-4755-BCB6-052514283ADC";

        /// <summary>
        /// This policy file helps with the support issue of finding the location of the
        /// crash prevention logs.  Rather than constructing the log name as a static string
        /// (which may change with localization or product rebranding), we follow the approach
        /// used by Microsoft and construct the path from a call to get the location of the
        /// Application Data directory on this OS.
        /// </summary>
        private string CrashLogFile = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)
                                + "\\CortexTools3\\CortexToolsCrashError.txt";

        [DllImport("user32.dll", EntryPoint = "SendMessage")]
        private static extern int SendMessage(nint hwnd, int wMsg, int wParam, int lParam);

        /// <summary>
        /// Finds a top-level window by its class name and title.
        /// </summary>
        /// <param name="className">The window class name.</param>
        /// <param name="windowTitle">The window name.</param>
        /// <returns>The window handle.</returns>
        [DllImport("user32.dll", EntryPoint = "FindWindow")]
        private static extern nint FindWindow(string className, string windowTitle);

        /// <summary>
        /// Main method that starts the whole application.
        /// </summary>
        /// <param name="args">The arguments passed to the application.</param>
        /// <returns>An integer value in case of a failure.</returns>
        public static int MainEntryPoint(string[] args)
        {
            // This is set before the application object and its resources are created, so they
            // load under the selected language.
            Utility.SetCurrentLanguage();

            var application = new CortexTools();
            application.InitializeComponent();
            // Run blocks until Shutdown is called and the Exit event has been raised.
            application.Run();
            return 0;
        }

        /// <summary>
        /// This is set from the command line in Application_Startup, together with
        /// AppSettings.Default.AUTest.
        /// </summary>
        public static bool AUTestRun = false;

        /// <summary>
        /// Required for singleton instance behavior that prevents two instances of CortexTools running simultaneously.
        /// </summary>
        /// <param name="args">Arguments a second instance would have used if we supported multiple instances.</param>
        /// <returns>Always true.</returns>
        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            // A second instance's arguments are discarded, and the result is always true.
            return true;
        }

        /// <summary>
        /// Handler for the Exit event.
        /// </summary>
        /// <param name="sender">Either CortexTools or the main window. Really not concerned with it anyway.</param>
        /// <param name="e">Arguments associated with the Exit event.</param>
        private void App_Exit(object sender, ExitEventArgs e)
        {
            try
            {
                // Any code other than 1 is logged as "Success". Codes 2 and 3 are only assigned
                // after this entry is written.
                if (e.ApplicationExitCode == (int)ApplicationExitCode.Failure)
                    WriteApplicationLogEntry("Failure", e.ApplicationExitCode);
                else
                    WriteApplicationLogEntry("Success", e.ApplicationExitCode);
            }
            catch
            {
                // Only the exit code records this failure, because logging is the step that
                // failed.
                e.ApplicationExitCode = (int)ApplicationExitCode.CantWriteToApplicationLog;
            }

            try
            {
                PersistApplicationState();
            }
            catch
            {
                // This runs after the log step, so when both steps fail the process exits with 3
                // (CantPersistApplicationState), not 2.
                e.ApplicationExitCode = (int)ApplicationExitCode.CantPersistApplicationState;
            }

            // The single-instance registration is released before the restart below so that the
            // new process can pass InitializeAsFirstInstance instead of shutting itself down as a
            // second instance.
            SingleInstanceApp.Cleanup();

            if (RestartManager.WantsRestart)
            {
                Process.Start(Environment.ProcessPath);
            }
        }

        /// <summary>
        /// Creates (or appends to) a log entry file.
        /// </summary>
        /// <param name="message">The exit status of the application.</param>
        /// <param name="exitCode">The exit code at exit time.</param>
        private void WriteApplicationLogEntry(string message, int exitCode)
        {
            // The store is scoped to the current user and this assembly, so log.txt here is
            // separate from CrashLogFile.
            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForAssembly();

            // Append mode makes log.txt grow by one line on every exit, in the per-user,
            // per-assembly isolated store rather than next to CrashLogFile.
            using (Stream stream = new IsolatedStorageFileStream("log.txt", FileMode.Append, FileAccess.Write, storage))
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    // This writes an entry such as "Failure: 1 - " followed by the local time,
                    // using the current culture's date format.
                    var logEntry = string.Format("{0}: {1} - {2}", message, exitCode, DateTime.Now);
                    writer.WriteLine(logEntry);
                }
            }
        }

        /// <summary>
        /// Saves the current state of the application for future reference.
        /// </summary>
        private void PersistApplicationState()
        {
            IsolatedStorageFile storage = IsolatedStorageFile.GetUserStoreForAssembly();

            // FileMode.Create truncates the file, so state.txt holds only the values from the most
            // recent exit.
            using (Stream stream = new IsolatedStorageFileStream("state.txt", FileMode.Create, storage))
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    // Only the values are written, one per line and without their keys, in
                    // whatever order Properties enumerates them.
                    foreach (DictionaryEntry entry in Properties)
                        writer.WriteLine(entry.Value);
                }
            }
        }

        /// <summary>
        /// Handler for any"dispatcher unhandled exception" events.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Arguments carrying the unhandled exception.</param>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (e == null || e.Exception == null)
            {
                AppLog.WriteLog($"Dispatcher error, the exception or one of the event arguments at App_DispatcherUnhandledException is null @ {DateTime.Now}");
                Current.Shutdown();
                return;
            }

            Exception exception = e.Exception;
            // Appends to the crash log, in the CortexTools3 folder under LocalApplicationData.
            Directory.CreateDirectory(Path.GetDirectoryName(CrashLogFile));
            using (TextWriter writer = new StreamWriter(CrashLogFile, true))
            {
                var LogTime = DateTime.Now;
                writer.WriteLine("Error time: " + LogTime.ToShortDateString() + " " + LogTime.ToShortTimeString());

                var current = exception;
                while (current != null)
                {
                    writer.WriteLine("Exception: " + current.ToString());
                    current = current.InnerException;
                }
            }

            if (exception != null && exception.InnerException != null)
            {
                AppLog.WriteLog($"\n\rinner exception details: {exception.InnerException.Message};\n\r stack trace : {exception.InnerException.StackTrace}\n\r");
            }

            if (exception == null)
            {
                AppLog.WriteLog($"Exception at the application level probably having to do with the Main window class at this date and time : {DateTime.Now}");
            }
            else
            {
                AppLog.WriteLog($"\n\rexception details: {exception.Message};\n\r stack trace : {exception.StackTrace}\n\r");
                if (exception.InnerException != null)
                {
                    AppLog.WriteLog($"\n\rinner exception details: {exception.InnerException.Message};\n\r stack trace : {exception.InnerException.StackTrace}\n\r");
                }
            }

            // The crash log path is appended to the localized message so the user can find the
            // file.
            MessageBox.Show(ResourceLibrary.Brand.Properties.Resources.CortexTools3HasCrashedError + CrashLogFile, ResourceLibrary.Brand.Properties.Resources.WindowTitle, MessageBoxButton.OK, MessageBoxImage.Stop);

            // Marking the exception handled stops WPF from tearing the process down itself, so
            // Shutdown goes through App_Exit (log, state, restart).
            e.Handled = true;
            Current.Shutdown();
        }

        /// <summary>
        /// Handler for any "startup" events.
        /// </summary>
        /// <param name="sender">Unused.</param>
        /// <param name="e">Arguments associated with the Startup event.</param>
        public void Application_Startup(object sender, StartupEventArgs e)
        {
            // Only the first argument is examined. An exact, case-sensitive "AUTestRun" switches
            // on test mode, and any other value is logged as the session location.
            if (e.Args.Length > 0)
            {
                if (e.Args[0].Equals("AUTestRun"))
                {
                    AppSettings.Default.AUTest = true;
                    AppLog.WriteLog("Doing automated test run");
                    AUTestRun = true;
                }
                else
                    AppLog.WriteLog($"New work session : {DateTime.Now}\n\rlocation : {e.Args[0]}");
            }
            // Id must stay identical across versions. A second instance that fails this check
            // shuts down, and its arguments go to SignalExternalCommandLineArgs and
            // OnInstanceInvoked, which ignore them.
            if (!SingleInstanceApp.InitializeAsFirstInstance(this, Id))
            {
                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Handler for any "startup" events.
        /// </summary>
        /// <param name="e">Arguments associated with the Startup event.</param>
        protected override async void OnStartup(StartupEventArgs e)
        {
            int SPLASH_TIME = MINIMUM_SPLASH_TIME;

            // base.OnStartup raises the Startup event, so Application_Startup (the argument
            // handling and the single-instance check) has already run before any of the analytics,
            // conflict check or splash below.
            base.OnStartup(e);

            var countryCode = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            AnalyticsHelper.AnalyticsHelper.TrackEvent("System", "Language", CultureInfo.CurrentUICulture.Name);
            AnalyticsHelper.AnalyticsHelper.TrackEvent("System", "CortexTools Version", Assembly.GetEntryAssembly().GetName().Version.ToString());
            AnalyticsHelper.AnalyticsHelper.TrackEvent("System", "Resolution", System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size.Width.ToString() + "x" + System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size.Height.ToString());
            var osName = "Unknown";
            var deviceName = "Unknown";
            try
            {
                // FirstOrDefault yields null when the query returns no rows, and the following
                // ToString then throws. The catch below keeps "Unknown" for whichever value was
                // not yet assigned.
                osName = new System.Management.ManagementObjectSearcher("SELECT Caption FROM Win32_OperatingSystem")
                    .Get()
                    .Cast<System.Management.ManagementObject>()
                    .Select(x => x.GetPropertyValue("Caption")).FirstOrDefault().ToString();

                deviceName = new System.Management.ManagementObjectSearcher("SELECT Name FROM Win32_ComputerSystemProduct")
                            .Get()
                            .Cast<System.Management.ManagementObject>()
                            .Select(x => x.GetPropertyValue("Name")).FirstOrDefault().ToString();
            }
            catch (Exception)
            {
                //swallow it.
            }
            AnalyticsHelper.AnalyticsHelper.TrackEvent("System", "OS", osName);
            AnalyticsHelper.AnalyticsHelper.TrackEvent("System", "Device", deviceName);
            // This reports "True" or "False" for a case-sensitive match of "CODE" within the
            // user's domain name.
            AnalyticsHelper.AnalyticsHelper.TrackEvent("System", "RensaNor Employee", Environment.UserDomainName.Contains("CODE").ToString());

			var timer = new Stopwatch();
            timer.Start();


            // SplashScreen resolves the image as a resource of this assembly, so ResourceLibrary
            // must contain "/Brand/Images/Splash Screen.png".
            Assembly assem = Assembly.Load("ResourceLibrary");

            // The conflict prompts appear before the splash is shown, so they are not hidden
            // behind it.
            CheckForConflictApplications();
            System.Windows.SplashScreen splash = new System.Windows.SplashScreen(assem, "/Brand/Images/Splash Screen.png");

            // Passing false disables auto-close. The splash stays up until the explicit Close
            // below, after SPLASH_TIME milliseconds (1750).
            splash.Show(false);

            // The inclusion of 'await' here defers execution of the following code to a later moment returning to this moment.
            // During the delay, all of the important code above runs in its entirety on the main thread, just as we desire.
            // By including pressure on the main thread, the delay allows enough time for the animation to run on the background thread.
            await Task.Delay(SPLASH_TIME);

            // TimeSpan.Zero closes the splash immediately, with no fade-out.
            splash.Close(TimeSpan.Zero);
			timer.Stop();
        }

        /// <summary>
        /// Check to see if any conflicting applications are running.
        /// Give the user the option to turn them off for now, just so they won't pop up over this application.
        /// </summary>
        private void CheckForConflictApplications()
        {
            // Check to see if there are any running applications that might cause issues for CortexTools3 to be running.
            // right now CortexWedge, the Cortex Manufacturing Software and CortexTools2.
            string[] conflictingApplications = { "CortexWedge", "Cortex_Manufacturing", "CortexTools2"};
            string message = ResourceLibrary.Brand.Properties.Resources.WindowTitle;
            string description;

            for (int index = 0; index < conflictingApplications.Length; index++)
            {
                // The process name is matched without the ".exe" extension.
                Process[] processes = Process.GetProcessesByName(conflictingApplications[index]);

                if (processes != null && processes.Length > 0)
                {
                    // The resource text names CortexTools2. For the other two applications that
                    // name is swapped for the detected one.
                    description = ResourceLibrary.LocalResources.MainWindowRes.KeyboardServiceWarning;
                    if (conflictingApplications[index] == "Cortex_Manufacturing")
                    {
                        description = description.Replace("CortexTools2", "Cortex Manufacturing Software");
                    }
                    else if (conflictingApplications[index] == "CortexWedge")
                    {
                        description = description.Replace("CortexTools2", "CortexWedge");
                    }

                    // Yes is the default button. Answering No shuts this application down instead
                    // of closing the other one.
                    if (MessageBox.Show(description, message, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Yes) == MessageBoxResult.Yes)
                    {
                        try
                        {
                            foreach (var process in processes)
                            {
                                if (conflictingApplications[index] == "CortexWedge")
                                {
                                    //If we are running CortexWedge we must stop it nicely as it could potentially leave the keyboard listener open and the whole keyboard crashes
                                    //which forces the user to have to reboot thier pc.  Which is a nuisance to say the least.  This sends a message to the application to close
                                    //which allows the application to close the listener and open files correctly before shutting down.
                                    IntPtr winCortexWedge = FindWindow("CODEKEYBOARDSERVICE", "CortexWedge");
                                    // WM_CLOSE asks CortexWedge to close its own window.
                                    // SendMessage blocks until that window has processed the
                                    // message.
                                    SendMessage(winCortexWedge, WM_CLOSE, 0, 0);
                                    // This waits up to 2 seconds per round. If the process is
                                    // still alive it is killed and the wait repeats, because Kill
                                    // does not wait for the exit to complete.
                                    while (!process.WaitForExit(2000))
                                    {
                                        process.Kill();
                                    }
                                }
                                else
                                {
                                    // The other conflicting applications are killed outright, with
                                    // no graceful close.
                                    process.Kill();
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            MessageBox.Show("There was a problem closing one of the processes that cannot be running parallel to this application, so this application is being forced to close itself down.\n\r\nHere is the error message : " + exception.Message + "\r\n", "Closing " + "CortexTools2"
                            );
                            this.Shutdown(); //Don't do anything just shutdown since we did not want to shut down the other application if there was a problem and we can't shut this one down we need to just force it.
                        }
                    }
                    else
                    {
                        this.Shutdown();
                    }
                }
            }

        }

        /// <summary>
        /// Required for singleton instance behavior that prevents two instances of CortexTools running simultaneously.
        /// </summary>
        /// <param name="args">Arguments a second instance would have used if we supported multiple instances.</param>
        public void OnInstanceInvoked(string[] args)
        {

        }
    }
}
