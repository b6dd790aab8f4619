/*
 * Downloads an update file from URL to LocalFilePath over HTTP and defines the shapes of firmware
 * and software asset listings, each asset exposing its version string as a lazily parsed Version.
 * Callers set the public URL and LocalFilePath fields before calling DownloadUpdatesFromServer,
 * which reports failure by returning false rather than throwing.
 */
#pragma warning disable SA1402, SA1649, SA1313
#pragma warning disable SA1600, CS3001, CA1848, RS0030
namespace CortexTools3
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Windows;
    using AnalyticsHelper;
    using Bravilio.Mvvm.Domain;

    public class UpdateCortexTools3SWFW
    {
        public string VersionNumber = string.Empty;
        public string URL = string.Empty;
        public string LocalFilePath = string.Empty;
        private FirmwareAssetList fwAssetListing = new FirmwareAssetList();
        private SoftwareAssetList swAssetListing = new SoftwareAssetList();

        /// <summary>
        /// Downloads the updates from the server.
        /// </summary>
        /// <returns>True if it succeeds.</returns>
        public async Task<bool> DownloadUpdatesFromServer()
        {
            try
            {
                // An empty or malformed URL returns false before any request is made; relative
                // strings pass this check.
                if (string.IsNullOrEmpty(this.URL) || !Uri.IsWellFormedUriString(this.URL, UriKind.RelativeOrAbsolute))
                {
                    return false;
                }

                HttpClient httpClient = new ();

                // ResponseHeadersRead lets the call complete once headers arrive, so the body is
                // streamed to disk below instead of buffered in memory.
                using (HttpResponseMessage fileDlResponse = await httpClient.GetAsync(this.URL, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!fileDlResponse.IsSuccessStatusCode)
                    {
                        // This exception is caught below, so an HTTP error status ends in the same
                        // report-and-return-false path as network or file errors.
                        throw new Exception($"Update file {Path.GetFileName(this.URL)} : {fileDlResponse.StatusCode}  Response = {fileDlResponse}");
                    }

                    using Stream streamToReadFrom = await fileDlResponse.Content.ReadAsStreamAsync();
                    using Stream streamToWriteTo = File.Open(this.LocalFilePath, FileMode.Create);
                    // The target was opened with FileMode.Create, so any existing file at
                    // LocalFilePath is replaced by the downloaded bytes.
                    await streamToReadFrom.CopyToAsync(streamToWriteTo);
                    return true;
                }
            }
            catch (Exception exc)
            {
                // Failures are recorded for analytics and shown to the user in a message box
                // tagged with the method name.
                AnalyticsHelper.TrackCrash(exc);
                MessageBox.Show(exc.Message + " DownloadUpdatesFromServer");
                return false;
            }
        }

        public class FirmwareAsset
        {
            private Version cachedVersion;

            public string name { get; set; }

            public string version { get; set; }

            /// <summary>
            /// Parses version on first read and keeps the result: '7' becomes 7.0, and a five-part
            /// '1.2.3.4.5' drops its last part to give 1.2.3.4. Changes to version after the first
            /// read are not reflected.
            /// </summary>
            public Version VersionNumber
            {
                get
                {
                    if (this.cachedVersion == null)
                    {
                        this.cachedVersion = new Version().VersionExtensionMethod(this.version);
                    }

                    return this.cachedVersion;
                }
            }

            public string url { get; set; }

            public string size { get; set; }
        }

        public class FirmwareAssetList
        {
            public IList<FirmwareAsset> results { get; set; }
        }

        public class SoftwareAsset
        {
            private Version cachedVersion;

            public string name { get; set; }

            public string version { get; set; }

            public string url { get; set; }

            /// <summary>
            /// Same cached parsing as FirmwareAsset.VersionNumber, so version must be set before
            /// the first read.
            /// </summary>
            public Version VersionNumber
            {
                get
                {
                    if (this.cachedVersion == null)
                    {
                        this.cachedVersion = new Version().VersionExtensionMethod(this.version);
                    }

                    return this.cachedVersion;
                }
            }
        }

        public class SoftwareAssetList
        {
            public IList<SoftwareAsset> results { get; set; }
        }
    }
}
