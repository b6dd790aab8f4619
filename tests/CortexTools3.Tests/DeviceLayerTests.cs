/*
 * Checks reader listing, sorting, command replies, reader info, response parsing, mode switches
 * and port settings through the reader library that CodeDevice rests on. ListedReaders turns the
 * library's device list into readers keyed by path. Each test opens a handle with the receive
 * callback, sends commands and closes it, then reads the replies that the callback collected.
 * xUnit builds a new instance for each test, so the list of replies starts empty every time.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Bravilio.Mvvm.Domain;
using Bravilio.Mvvm.ViewModel;
using Xunit;

// The tests share the reader stand-in's state, so they run one after the other.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CortexTools3.Tests
{
    /// <summary>
    /// The device layer through the reader library's stand-in (stubs/CodeUtil2). CodeDevice itself
    /// holds WPF values and can't load here, so these go through the code it rests on.
    /// </summary>
    public class DeviceLayerTests
    {
        /// <summary>
        /// Each buffer the library delivers through receive is added here in arrival order, and the
        /// tests count on the exact number of entries.
        /// </summary>
        private readonly List<string> replies = new List<string>();
        private readonly ReaderMethods.ReceiveDataNotification receive;

        public DeviceLayerTests()
        {
            receive = (handle, type, buffer, size) => { replies.Add(buffer); return 0; };
        }

        /// <summary>
        /// Asks the library for its device list in a 16384-character builder whose capacity is
        /// passed as the size limit, then parses that text into readers keyed by device path.
        /// </summary>
        private static Dictionary<string, ReaderMethods.CodeDevice> ListedReaders()
        {
            var list = new StringBuilder(16384);
            HardwareDetector.NativeMethods.Code_GetDeviceList(list, (uint)list.Capacity);
            var readers = new Dictionary<string, ReaderMethods.CodeDevice>();
            XmlUtil.getDeviceListFromXmlString(list.ToString(), readers);
            return readers;
        }

        [Fact]
        public void TheLibrarysDeviceListBecomesListedReaders()
        {
            var readers = ListedReaders();

            // Both the type and the handle come from the list text; this reader's handle is
            // 0x1A01, the handle the other tests open directly.
            Assert.Equal(ReaderMethods.Code_DeviceType.CodeDevice_UsbVendor, readers["HID#1A01"].type);
            Assert.Equal(0x1A01, readers["HID#1A01"].devHandle);
            Assert.Equal(ReaderMethods.Code_DeviceType.CodeDevice_UsbKb, readers["HID#1A02"].type);
        }

        [Fact]
        public void ListedReadersSortByPortNumberWithOtherPathsAfter()
        {
            // Two serial readers with handle 0 are added to the listed ones, so the sort has both
            // COM and HID paths to order.
            var readers = new List<ReaderMethods.CodeDevice>(ListedReaders().Values)
            {
                new ReaderMethods.CodeDevice(ReaderMethods.Code_DeviceType.CodeDevice_Serial, "COM12", 0),
                new ReaderMethods.CodeDevice(ReaderMethods.Code_DeviceType.CodeDevice_Serial, "COM3", 0),
            };

            // The expected order puts COM3 before COM12, which plain string order would reverse,
            // so ports compare by their number and paths that are not ports come after them.
            readers.Sort();

            Assert.Equal(new[] { "COM3", "COM12", "HID#1A01", "HID#1A02" }, readers.ConvertAll(reader => reader.path));
            Assert.Equal(0, readers[0].CompareTo(readers[0]));
        }

        [Fact]
        public void ACommandsReplyComesBackThroughTheDataCallback()
        {
            var reader = ListedReaders()["HID#1A01"];
            // A return of 0 from opening means success, and receive is now registered for this
            // handle.
            Assert.Equal(0, ReaderMethods.Code_OpenDevice(reader.devHandleptr, receive, null));

            ReaderMethods.Code_SendCommand(reader.devHandleptr, AdvancedViewModel.AdvancedTabCMDs.Save, (uint)AdvancedViewModel.AdvancedTabCMDs.Save.Length);
            ReaderMethods.Code_CloseDevice(reader.devHandleptr);

            // Assert.Single also fails on zero or on several replies, so the Save command must
            // produce exactly one response, and that response must parse as a success.
            string reply = Assert.Single(replies);
            Assert.True(XmlUtil.ProcessDeviceResponses(ref reply));
        }

        [Fact]
        public void ReaderInfoFillsSerialModelAndFirmware()
        {
            var reader = ListedReaders()["HID#1A01"];
            ReaderMethods.Code_OpenDevice(reader.devHandleptr, receive, null);

            // The reader is already open, so the info query succeeds and fills the same reader
            // object; the name is the model followed by the serial number in parentheses.
            int result = XmlUtil.getReaderInfo(reader);
            ReaderMethods.Code_CloseDevice(reader.devHandleptr);

            Assert.Equal(0, result);
            Assert.Equal("1500000123", reader.SerialNumber);
            Assert.Equal("CR1500 (1500000123)", reader.name);
            Assert.Equal("2.4.0", reader.firmwareVersion);
        }

        [Fact]
        public void AReaderThatIsNotOpenGivesTheLibrarysErrorAndNoInfo()
        {
            var reader = ListedReaders()["HID#1A01"];

            // Without Code_OpenDevice the query returns the library's not-connected code and
            // leaves firmwareVersion null.
            int result = XmlUtil.getReaderInfo(reader);

            Assert.Equal((int)ReaderMethods.Code_Errors.ERR_NOTCONNECTED, result);
            Assert.Null(reader.firmwareVersion);
        }

        [Fact]
        public void TheDateSetIsTheOneTheNextDateQueryAnswers()
        {
            var handle = new IntPtr(0x1A01);
            // As AdvancedViewModel.SetReaderTime sends it, then the date query of the Set time probe.
            string setDate = "CKDTPDT\"2024-03-03 14:05:09\"";

            ReaderMethods.Code_OpenDevice(handle, receive, null);
            ReaderMethods.Code_SendCommand(handle, setDate, (uint)setDate.Length);
            ReaderMethods.Code_SendCommand(handle, "CKDTGDT", 7);
            ReaderMethods.Code_CloseDevice(handle);

            // One reply for each command: the first answers the set, the second the date query.
            Assert.Equal(2, replies.Count);
            // The check stops at the minutes, so the reply still passes when the reader's clock
            // has moved on a few seconds since the set.
            Assert.StartsWith("<Response Val=\"0\" Description=\"2024-03-03 14:05:", replies[1]);
        }

        [Fact]
        public void ResponsesOtherThanSuccessAndBrokenXmlAreTold()
        {
            string failure = "<Response Val=\"1\" Description=\"INVAL\" />";
            string twoRoots = "<List/><Response Val=\"0\"/>";

            // Any Val other than 0 counts as a failure.
            Assert.False(XmlUtil.ProcessDeviceResponses(ref failure));
            // Text with two root elements is refused, and through the ref argument it comes back
            // holding only the Response element.
            Assert.False(XmlUtil.ProcessDeviceResponses(ref twoRoots));
            Assert.Equal("<Response Val=\"0\"/>", twoRoots);
        }

        [Fact]
        public void AReaderSwitchedToKeyboardModeAndBackIsAnnouncedInEachMode()
        {
            var announced = new List<Dictionary<string, ReaderMethods.CodeDevice>>();
            // Each hardware change is parsed as ListedReaders does, so every announcement becomes
            // one dictionary.
            HardwareDetector.NativeMethods.HWChange changed = (status, list, length) =>
            {
                var readers = new Dictionary<string, ReaderMethods.CodeDevice>();
                XmlUtil.getDeviceListFromXmlString(list.ToString(), readers);
                announced.Add(readers);
            };
            // Registers the change callback; Code_UnInit below ends the announcements before the
            // counts are checked.
            HardwareDetector.NativeMethods.Code_Init2(changed);
            var handle = new IntPtr(0x1A01);

            ReaderMethods.Code_OpenDevice(handle, receive, null);
            // The keyboard-mode command causes the first announcement, which lists the reader as
            // UsbKb; switching back causes the second, which lists it as UsbVendor.
            ReaderMethods.Code_SendCommand(handle, "RDCMXKB1", 8);
            ReaderMethods.Code_SwitchHidKeyboardToHidVendor(handle);
            HardwareDetector.NativeMethods.Code_UnInit();

            Assert.Equal(2, announced.Count);
            Assert.Equal(ReaderMethods.Code_DeviceType.CodeDevice_UsbKb, announced[0]["HID#1A01"].type);
            Assert.Equal(ReaderMethods.Code_DeviceType.CodeDevice_UsbVendor, announced[1]["HID#1A01"].type);
        }

        [Fact]
        public void PortSettingsReachTheReaderNormalised()
        {
            const string expected = "9600,7,E,2";
            // The parser trims spaces around each field and upper-cases the parity letter, so
            // "9600, 7 ,e,2" becomes "9600,7,E,2".
            string normalised = new COMSettings("9600, 7 ,e,2").ToString();
            var handle = new IntPtr(0x1A01);

            Assert.Equal(expected, normalised);
            // The library must accept the normalised text, returning 0, and must give back the
            // same string when read into a 64-character builder.
            Assert.Equal(0, ReaderMethods.Code_SetCommSettings(handle, normalised.ToCharArray(), (uint)normalised.Length));
            var readBack = new StringBuilder(64);
            ReaderMethods.Code_GetCommSettings(handle, readBack, readBack.Capacity);
            Assert.Equal(expected, readBack.ToString());
        }
    }
}
