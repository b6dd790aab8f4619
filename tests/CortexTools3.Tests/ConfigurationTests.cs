/*
 * Checks the 8200 configuration file by writing settings with CrbFile and reading them back
 * through Load8200. It also checks two things about Symbology82X: the escaped string it builds for
 * all symbologies, and which dictionary object a rule holds.
 */
using System.Collections.Generic;
using System.IO;
using Bravilio.Mvvm.Configuration;
using Bravilio.Mvvm.Domain;
using Xunit;

namespace CortexTools3.Tests
{
    /// <summary>
    /// The configuration file of 8200 readers (CrbFile) and the symbology condition of the parsing
    /// rules (Symbology82X).
    /// </summary>
    public class ConfigurationTests
    {
        [Fact]
        public void An8200ConfigurationFileIsReadBackAsTheSettingsItWasWrittenFrom()
        {
            // A fresh temporary subdirectory gives every run its own file, so an earlier run's
            // file can't be read back.
            string file = Path.Combine(Directory.CreateTempSubdirectory().FullName, "reader.crb");
            var settings = new List<KeyValuePair<string, RegValues>>
            {
                new KeyValuePair<string, RegValues>("CMMOSCM", new RegValues("2", null)),
                new KeyValuePair<string, RegValues>("CMCOSBR", new RegValues("115200", null)),
            };

            CrbFile.SaveConfigurationCR82000(file, settings, new List<SettingValue>(), new List<string> { "/0D" }, new List<string> { "/0A" }, "CR8200", true);
            var readBack = CrbFile.Load8200(file).Settings8200;

            // On read-back, the raw key's middle S becomes an underscore: CMMOSCM is returned as
            // CMMO_CM. The prefix and suffix lists come back as CDOP_PX and CDOP_SX.
            Assert.Equal(new Dictionary<string, string>
            {
                { "CDOP_FO", "1" }, { "CDOP_PX", "/0D" }, { "CDOP_SX", "/0A" }, { "CMCO_BR", "115200" }, { "CMMO_CM", "2" },
            }, readBack);
            // On disk, the key keeps its raw form with the value appended and no separator.
            Assert.Equal("CMMOSCM2", File.ReadAllLines(file)[^2]);
        }

        [Fact]
        public void AllSymbologiesAreWrittenAsEachMaskInTenEscapedBytes()
        {
            // 4294967295 in pairs 42 94 96 72 95, each plus one.
            var symbologies = new Symbology82X(uint.MaxValue, uint.MaxValue);

            Assert.True(symbologies.AllSymbologies);
            Assert.Equal(@"\x2B\x5F\x61\x49\x60\x2B\x5F\x61\x49\x60", symbologies.Symbologies82XStr);
        }

        [Fact]
        public void ARuleKeepsItsSymbologiesWhenAnotherRuleIsMade()
        {
            var all = new Symbology82X(uint.MaxValue, uint.MaxValue);
            _ = new Symbology82X(0, 0);

            // Assert.Same checks object identity, not equal contents: the all-symbologies rule
            // must still hold the shared static dictionary after a second rule is made.
            Assert.Same(DPConstants8200.dicDP82xSymbologies, all.Symbologies82XDictionary);
        }
    }
}
