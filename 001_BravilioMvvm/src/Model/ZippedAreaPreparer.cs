/*
 * Stages a firmware zip for a device: DownloadZipFile validates the model and bootloader, copies
 * the zip into a per-model Updates folder beside the application data folder, then calls
 * PrepareZipFileDownload to put another copy into a Base Updates folder under the user profile.
 * DeleteFolderAndFilesFound clears the old per-model folder first. Validation failures return
 * false before anything is copied; once copying starts, failures show a message box or throw
 * CodeDeviceException. The zip is copied as is and never unpacked.
 */
using static Bravilio.Mvvm.Domain.CodeDevice;
using System;
using System.IO;
using System.Windows;

namespace Bravilio.Mvvm.Model
{
    internal class ZippedAreaPreparer
    {
        /// <summary>
        /// Returns the per-serial temp folder path on success and an empty string on any exception,
        /// which DownloadZipFile turns into a "failed to unzip" exception; the temp folder is only
        /// created, while the zip goes to Base Updates.
        /// </summary>
        private  string PrepareZipFileDownload(string zipFileLocation,string SerialNumber)
        {
            try
            {
                // extract to temporary location
                var tmpPath = Path.GetTempPath() + "CortexTools3\\" + SerialNumber;
                Directory.CreateDirectory(tmpPath);

                // move to the specific directory
                var targetPath = CreateSpecialDownloadArea(tmpPath);                
                if (Directory.Exists(targetPath))
                {                    
                    // Deletes every top-level file in Base Updates except the zip itself, compared
                    // by full path ignoring case, so a zip already stored there is kept.
                    foreach (string file in Directory.EnumerateFiles(targetPath))
                    {                        
                        if (!string.Equals(Path.GetFullPath(file), Path.GetFullPath(zipFileLocation), StringComparison.OrdinalIgnoreCase))
                        {
                            File.Delete(file);
                        }
                    }
                }
         
                if (File.Exists(zipFileLocation))
                {
                    File.Copy(zipFileLocation, targetPath + "\\" + Path.GetFileName(zipFileLocation), true);
                }

                return tmpPath;
            }
            catch (Exception)
            {
                
                MessageBox.Show(string.Format("Code Device Could Not Unzip Warning", zipFileLocation), "Downloading Compressed Firmware", MessageBoxButton.OK, MessageBoxImage.Warning);
                return "";
            }           
        }

        /// <summary>
        /// Creates both the given temp folder and the Base Updates folder; CreateDirectory does
        /// nothing when a folder already exists.
        /// </summary>
        private  string CreateSpecialDownloadArea(string LocalUpdatesPath )
        {
            string specialAreaPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\CortexTools3" + "\\Base Updates";            
            if (!Directory.Exists(specialAreaPath))
            {
                Directory.CreateDirectory(specialAreaPath);
            }
            Directory.CreateDirectory(LocalUpdatesPath);
            Directory.CreateDirectory(specialAreaPath);
            return specialAreaPath;
        }
        /// <summary>
        /// Copies the firmware update file to the Updates directory.
        /// </summary>
        /// <exception cref="CodeDeviceException"></exception>
        /// <returns>True if success, false if failed</returns>
        internal bool DownloadZipFile(string zipFileName, string serialNumber, string modelName, string bootloaderVersion)
        {
            // fileCounterToCopy is never incremented, so each CodeDeviceException thrown below
            // carries 0.
            var fileCounterToCopy = 0;
            var fileCounterCopied = 0;
            string? containingFolder = Path.GetDirectoryName(zipFileName);
            if (!File.Exists(zipFileName))
            {
                return false;
            }        

            if (string.IsNullOrEmpty(modelName))
            {
                return false;
            }

            string ActualModelName = GetUpdateFWFolderToContinue(modelName);

            // Only bootloader "9" or "10" passes, except for A271FIPS, which skips the check; e.g.
            // "A271 FIPS" with "7" continues, while "X" with "7" returns false.
            if (bootloaderVersion != "9" && bootloaderVersion != "10" && ActualModelName != "A271FIPS")
            {                
                return false;
            }

            if (ActualModelName == "BTDG27")
            {                
                return true;
            }

            // GetDirectoryName of the roaming ApplicationData folder gives its parent, so the
            // per-model Updates\FirmWare folder sits next to it.
            string localUpdatesPath = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)) + "\\Updates\\FirmWare\\" + ActualModelName;
            try
            {
                // An empty bootloaderVersion only gets this far for A271FIPS, since the earlier
                // check rejects it for every other model.
                if (string.IsNullOrEmpty(serialNumber) || string.IsNullOrEmpty(bootloaderVersion))
                {
                    return false;
                }
                // if there's any file in updates folder, delete them, unless the zip itself lies there
                if (localUpdatesPath != containingFolder)
                {
                    DeleteFolderAndFilesFound(localUpdatesPath);
                }

                //create the updates folder if it doesn't already exists
                Directory.CreateDirectory(localUpdatesPath);
                Directory.CreateDirectory(Path.GetTempPath() + "CortexTools3\\" + serialNumber);  
               
                var strBuilder       = "Files Copied out : \n\r";
                if (localUpdatesPath != containingFolder)
                {
                    var updateFile = localUpdatesPath + "\\" + Path.GetFileName(zipFileName);
                    File.Copy(zipFileName, updateFile, true);
                    strBuilder       += $"{++fileCounterCopied}.- {updateFile}\n\r";
                }
            }
            catch (Exception x)
            {                
                string strBuilder = "There was an error trying to copy the firmware file to an update folder: \n\r " + x.Message + " \n\r " + x.StackTrace;
                MessageBox.Show(strBuilder);
                // A copy failure is shown to the user and then thrown as CodeDeviceException, so
                // the caller never gets false for it.
                throw new CodeDeviceException("failed to copy the file to updates folder", fileCounterToCopy);
            }

            if (PrepareZipFileDownload(zipFileName, serialNumber).Length.Equals(0))
            {
                throw new CodeDeviceException("failed to unzip", fileCounterToCopy);
            }
            return true;
        }

        private string GetUpdateFWFolderToContinue(string modelName)
        {
            string ActualModelName;
            // Only the spaced "A271 FIPS" is rewritten; every other name, BTDG27 included, is
            // returned unchanged.
            if (modelName == "A271 FIPS")
            {
                ActualModelName = "A271FIPS";
            }
            else
            {
                if (modelName == "BTDG27")
                {
                    return "BTDG27";
                }
                ActualModelName = modelName;
            }

            return ActualModelName;
        }

        /// <summary>
        /// Removes only top-level files; if subfolders remain, Directory.Delete throws, the empty
        /// catch leaves the folder in place, and DownloadZipFile reuses it.
        /// </summary>
        private void DeleteFolderAndFilesFound(string directoryToDelete)
        {
            try
            {
                if (Directory.Exists(directoryToDelete))
                {
                    foreach (string file in Directory.EnumerateFiles(directoryToDelete))
                    {
                        File.Delete(file);
                    }

                    Directory.Delete(directoryToDelete);
                }
            }
            catch (Exception)
            {}
        }
    }
}
