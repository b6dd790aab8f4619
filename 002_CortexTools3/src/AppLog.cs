/*
 * Appends timestamped entries to a log file under local application data, writing each on a
 * background task under a shared lock; failures show a message box instead of being thrown.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace CortexTools3
{
    public static class AppLog
    {
        /// <summary>
        /// Being async void, callers cannot await completion or see errors.
        /// </summary>
        public static async void WriteLog(string strLogText)
        {
            string strLogFile = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\CortexTools3", "CT3logfile.txt");
            try
            {
                await AsyncWriteLog(strLogFile, strLogText);
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show("Unable to create the Log File." + e.Message, "Error");
            }

        }

        /// <summary>
        /// Shared by every write task so only one StreamWriter appends at a time.
        /// </summary>
        public static object _locked = new object();

        private static Task AsyncWriteLog(string strLogFile, string strLogText)
        {
            // Captured before the task starts, so it records the call time, not the write time.
            var timeNow = DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToShortTimeString() + " (date and time of message):";
            if(File.Exists(strLogFile) == false)
            {
                // Only the file is created; a missing CortexTools3 folder makes this throw, caught
                // in WriteLog.
                File.Create(strLogFile).Dispose();
            }

            Task _Writemessage = new Task(() => {
                lock (_locked)
                {
                    using (StreamWriter swLog = new StreamWriter(strLogFile, true))
                    {
                        // Each entry is stamp, text, then a blank separator line.
                        swLog.WriteLine(timeNow);
                        swLog.WriteLine(strLogText);
                        swLog.WriteLine();

                    }
                }

            });

            
            _Writemessage.Start();
            return _Writemessage;
        }

    }
}
