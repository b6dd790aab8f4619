using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Bravilio.Mvvm.Domain;
using Xunit;

namespace CortexTools3.Tests
{
    /// <summary>
    /// The signed lock and unlock commands of 82x readers (DP82xUtility): the command, the first half
    /// of the PIN chained by XOR from 68, the SHA1 of command and chained PIN, the second half.
    /// </summary>
    public class LockCommandTests
    {
        private static string Sha1Hex(string text)
        {
            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
        }

        [Fact]
        public void LockAndUnlockCarryTheChainedPinAroundTheirOwnHash()
        {
            // 68^'1' = 'u', 'u'^'2' = 'G', 'G'^'3' = 't', 't'^'4' = '@'.
            Assert.Equal("CFLKXLKuG" + Sha1Hex("CFLKXLKuGt@") + "t@", DP82xUtility.EncryptSignLockCmd("1234", true));
            Assert.Equal("CFLKXUKuG" + Sha1Hex("CFLKXUKuGt@") + "t@", DP82xUtility.EncryptSignLockCmd("1234", false));
        }

        [Fact]
        public void APinWhoseChainStartsWithZeroLocksAndOnlyItsOwnUnlockFrees()
        {
            // 68^'D' = 0: the command carries a 0 byte, so the reader must take its length from the call.
            var replies = new List<string>();
            var reader = new IntPtr(0x1A01);
            ReaderMethods.Code_OpenDevice(reader, (handle, type, buffer, size) => { replies.Add(buffer); return 0; }, null);
            void Send(string command) => ReaderMethods.Code_SendCommand(reader, command, (uint)command.Length);
            bool Locked()
            {
                Send(DP82xUtility.CheckForLockCmd82X);
                string reply = replies[^1];
                return XmlUtil.ProcessDeviceResponses(ref reply);
            }

            Send(DP82xUtility.EncryptSignLockCmd("D123", true));
            bool lockedByPin = Locked();
            Send(DP82xUtility.EncryptSignLockCmd("D124", false));
            bool lockedAfterOtherPin = Locked();
            Send(DP82xUtility.EncryptSignLockCmd("D123", false));
            bool lockedAfterOwnPin = Locked();
            Send(DP82xUtility.LockCmd82X + new string('1', 193));
            string tooLong = replies[^1];
            bool lockedByTooLong = Locked();
            ReaderMethods.Code_CloseDevice(reader);

            Assert.Equal((true, true, false, false), (lockedByPin, lockedAfterOtherPin, lockedAfterOwnPin, lockedByTooLong));
            Assert.Contains("INVAL", tooLong);
        }
    }
}
