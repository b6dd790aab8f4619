/*
 * Covers the image path from a reader to disk: an uploaded PGM is captured from the progress
 * callback, parsed by PixelMap and saved under a new extension. Further checks cover numbered
 * names beside files that already exist, appending a chunk to a buffered image, and refusing data
 * that is not a complete PGM.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Bravilio.Mvvm.Domain;
using Xunit;

namespace CortexTools3.Tests
{
    /// <summary>
    /// Image upload: the image a reader sends, decoded as UploadImageProperties does for a PGM
    /// (PixelMap) and written through ImageFormatFile.
    /// </summary>
    public class ImageUploadTests
    {
        [Fact]
        public void AnImageAskedOfTheReaderIsDecodedAndWritten()
        {
            byte[] image = null;
            // Only the call at 100 percent copies the data, giving the whole image; if that call
            // never comes, image stays null and the MemoryStream below throws.
            ReaderMethods.ImageUploadProgessNotification progress = (handle, header, headerLength, data, length, percent) =>
            {
                if (percent == 100)
                {
                    image = new byte[length];
                    Marshal.Copy(data, image, 0, length);
                }

                return 0;
            };
            var reader = new IntPtr(0x1A01);
            string folder = Directory.CreateTempSubdirectory().FullName;

            // Mode 2 (wide), compression 0, PGM: the request CodeDevice.UploadImage sends.
            ReaderMethods.Code_OpenDevice(reader, (handle, type, buffer, size) => 0, progress);
            ReaderMethods.Code_SendCommand(reader, "RDIMXUP2,0,PGM", 14);
            ReaderMethods.Code_CloseDevice(reader);
            var pixelMap = new PixelMap(new MemoryStream(image));
            // The ".jpg" extension is replaced by the format's name, giving upload.Pgm with the
            // bytes unchanged.
            string written = new ImageFormatFile().SaveNewFileExtensionAllToFile(image, Path.Combine(folder, "upload.jpg"), ImageFormat.Pgm);

            Assert.Equal((96, 24), (pixelMap.Width, pixelMap.Height));
            Assert.StartsWith("# <property><ImageWidth>96</ImageWidth><ImageHeight>24</ImageHeight>", pixelMap.Comment);
            Assert.Equal(Path.Combine(folder, "upload.Pgm"), written);
            Assert.Equal(image, File.ReadAllBytes(written));
        }

        [Fact]
        public void AnImageSavedBesideTakenNamesTakesTheFirstFreeNumber()
        {
            // The folder and the file name are joined with a backslash, as on Windows.
            string folder = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllBytes(folder + "\\a.jpg", new byte[] { 1 });
            // With a.jpg taken, the next name tried is a.jpg followed by a number and the format's
            // name.
            File.WriteAllBytes(folder + "\\a.jpg1Jpg", new byte[] { 2 });

            string written = new ImageFormatFile().SaveAllToFile(new byte[] { 3 }, ImageFormat.Jpg, folder, "a");

            // Number 0 is free, so it is used, and the file numbered 1 keeps its own content.
            Assert.Equal(folder + "\\a.jpg0Jpg", written);
            Assert.Equal(new byte[] { 2 }, File.ReadAllBytes(folder + "\\a.jpg1Jpg"));
        }

        [Fact]
        public void AChunkAsLongAsTheBufferedImageIsAppendedToIt()
        {
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "part.jpg");
            // The chunk has the same length as BufferedContent, so it is appended after the
            // buffered bytes and the file holds 1, 2, 3, 4.
            var imageFile = new ImageFormatFile { BufferedContent = new byte[] { 1, 2 } };

            string written = imageFile.AppendImageToFile(new byte[] { 3, 4 }, file);

            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(written));
        }

        [Theory]
        [InlineData("BM not a grey map")]
        [InlineData("P5\n2 2\n255\n\x01")]
        public void DataThatIsNoWholePgmIsRefused(string data)
        {
            // The first input lacks the P5 header; the second declares 2 by 2 pixels but carries
            // only one byte after the header.
            Assert.Throws<InvalidDataException>(() => new PixelMap(new MemoryStream(Encoding.Latin1.GetBytes(data))));
        }
    }
}
