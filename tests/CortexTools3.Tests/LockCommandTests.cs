using System;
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
    }
}
