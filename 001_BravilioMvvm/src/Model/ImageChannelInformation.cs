using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Management;
using Bravilio.Mvvm.Domain;

namespace Bravilio.Mvvm.Model
{
    /// <summary>
    /// Holds the format, data and length of an image received from the device.
    /// </summary>
    public class ImageChannelInformation : IActionResult
    {
        /// <summary>
        /// Member framework default file format on the device.
        /// </summary>
        private ImageFormatFile formatFileSelected;

        /// <summary>
        /// Member handling the format by file.
        /// </summary>
        private ImageFormat formatSelected;

        /// <summary>
        /// Member holding the device image data
        /// </summary>
        private MemoryStream channelImage;

        /// <summary>
        /// The channel image length as recorded from the device
        /// on store.
        /// </summary>
        private decimal channelImageLength;

        /// <summary>
        /// Gets the image format file selected
        /// </summary>
        public ImageFormatFile ImageFormatFileSelected { get => formatFileSelected; }

        /// <summary>
        /// Gets the selected image format
        /// </summary>
        public ImageFormat ImageFormatSelected
        {
            get { return formatSelected; }
        }

        /// <summary>
        /// Gets the bounded memory stream for displaying device image(s)
        /// </summary>
        public MemoryStream ImageChannel { get => channelImage; }

        /// <summary>
        /// Gets the device image length as issued from the device
        /// </summary>
        public decimal ImageLengthBytes { get => channelImageLength; }

        /// <summary>
        /// ImageChannelInformation constructor.
        /// </summary>
        /// <param name="contextFile">Context Format portion</param>
        /// <param name="contextStream">Context Stream portion</param>
        /// <param name="ImageLength">Image length in bytes</param>
        public ImageChannelInformation (ImageFormatFile contextFile, MemoryStream contextStream,
            decimal ImageLength)
        {
            //Context Validation
            if (contextFile == null || contextStream == null)
            {
                // Rejects a null format or stream before any field is set.
                throw new NullReferenceException();
            }

            //Format Validation
            this.formatFileSelected = contextFile;
            // The format is read from the file object once, at construction.
            this.formatSelected = this.formatFileSelected.ImageCurrentFormat;

            //Channel Validation
            this.channelImage = contextStream;

            //Length Validation
            if (ImageLength > decimal.Zero)
            {
                // A zero or negative length leaves the field at its default of zero.
                this.channelImageLength = ImageLength;
            }

            // Upload handling runs only when a device module is present. The call is not awaited,
            // so construction does not wait for it.
            if (CurrentDeviceSingleton.ModelToken.ActualModule != null)
            {
                ActionContext actionContext = new ActionContext();
                actionContext.ActionDescriptor = ActionDescriptor.UploadingImage;

                ExecuteResultAsync(actionContext);
            }
        }

        /// <summary>
        /// Image controls context - action result has a cascading effect.
        /// </summary>
        /// <param name="context">member type action context</param>
        /// <returns>List setup</returns>
        public async Task ExecuteResultAsync(ActionContext context)
        {
            // Only the uploading-image action does any work; any other action completes at once.
            if (context.ActionDescriptor == ActionDescriptor.UploadingImage)
            {
                await GetImageChannelInformationSetAsync();
            }
        }

        /// <summary>
        /// Enrolls the required amount of memory to hold the device image(s)
        /// </summary>
        /// <returns>Task in thread output</returns>
        async Task GetImageChannelInformationSetAsync()
        {
            // Stays empty unless a default JPG format is created below.
            byte[] buffered = new byte[0];

            Task taskGetImageSetAsync = new Task(() =>
            {
                // Fallback for a missing format: a JPG file whose buffered content seeds the
                // stream.
                if (formatFileSelected == null)
                {
                    formatFileSelected = new ImageFormatFile();
                    formatFileSelected.BufferedContent = ImageFormatFile.ImageFormatJPG;
                    buffered = formatFileSelected.BufferedContent;
                }

                if (channelImage == null)
                {
                    channelImage = new MemoryStream(buffered);
                    // The fallback length is one, not the size of the buffer.
                    channelImageLength = decimal.One;
                }
            });

        }
    }
}
