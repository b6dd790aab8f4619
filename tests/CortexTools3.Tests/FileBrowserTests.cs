/*
 * Runs the file browser's reader calls on a reader opened under handle 0x1A01. The list the reader
 * returns is parsed into rows through XmlUtil. xUnit makes a new instance for each test, so every
 * test opens the reader in the constructor and closes it in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Bravilio.Mvvm.Domain;
using Xunit;

namespace CortexTools3.Tests
{
    /// <summary>
    /// The file browser's reader calls, as CodeDevice makes them, and the rows the list is parsed into.
    /// </summary>
    public class FileBrowserTests : IDisposable
    {
        private readonly IntPtr reader = new IntPtr(0x1A01);

        public FileBrowserTests()
        {
            // The callback ignores what the reader passes and returns 0.
            ReaderMethods.Code_OpenDevice(reader, (handle, type, buffer, size) => 0, null);
        }

        public void Dispose()
        {
            ReaderMethods.Code_CloseDevice(reader);
        }

        private List<UploadFileListItem> FileList(string options)
        {
            var list = new StringBuilder(65536);
            // The options and list buffer are passed with their sizes. A nonzero return fails the
            // test before any parsing.
            Assert.Equal(0, ReaderMethods.Code_GetFileList(reader, new StringBuilder(options), (uint)options.Length, list, (uint)list.Capacity));
            return XmlUtil.getFileListFromXmlString(list.ToString());
        }

        [Fact]
        public void TheReadersFileListBecomesRowsWithItsSystemFilesOnlyWhenAllAreShown()
        {
            var rows = FileList(string.Empty);
            // The "all" option also lists system files such as app.bin, which the plain list
            // leaves out.
            var allRows = FileList("all");

            UploadFileListItem logo = Assert.Single(rows, row => row.FileName == "logo.jpg");
            Assert.Equal(("1536", "jpg", "3"), (logo.FileSize, logo.FileType, logo.FileRevision));
            Assert.DoesNotContain(rows, row => row.FileName == "app.bin");
            Assert.Contains(allRows, row => row.FileName == "app.bin" && row.FileType == "bin");
        }

        [Fact]
        public void AnErasedFileIsGoneFromTheNextListAndCantBeErasedAgain()
        {
            // 10 is the length of "startup.js".
            Assert.Equal(0, ReaderMethods.Code_EraseFile(reader, "startup.js", 10));

            Assert.DoesNotContain(FileList("all"), row => row.FileName == "startup.js");
            // Erasing the same file a second time must return ERR_NODATA rather than 0.
            Assert.Equal((int)ReaderMethods.Code_Errors.ERR_NODATA, ReaderMethods.Code_EraseFile(reader, "startup.js", 10));
        }
    }
}
