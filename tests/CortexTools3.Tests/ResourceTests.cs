using System.Globalization;
using System.Linq;
using ResourceLibrary.LocalResources;
using Xunit;
using BrandResources = ResourceLibrary.Brand.Properties.Resources;

namespace CortexTools3.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void TheStartReadsItsStringsAndLanguageFromTheBrandResources()
        {
            Assert.False(string.IsNullOrEmpty(BrandResources.WindowTitle));
            Assert.StartsWith("Software\\", BrandResources.BaseRegistryPath);
            // Utility.SetCurrentLanguage builds a CultureInfo from it.
            Assert.Equal(BrandResources.DefaultLanguageName, new CultureInfo(BrandResources.DefaultLanguageName).Name);
        }

        [Fact]
        public void MainWindowStringsKeepWhatTheirCallersRelyOn()
        {
            // CheckForConflictApplications swaps this name for the conflicting program's.
            Assert.Contains("CortexTools2", MainWindowRes.KeyboardServiceWarning);
            Assert.Contains("{0}", MainWindowRes.LockedOperationNotFunctionalInfo);

            // The Advanced captions double as the command parameters AdvancedViewModel tells apart;
            // the clear button is matched by StartsWith.
            var captions = new[]
            {
                MainWindowRes.AdvancedCopyButton, MainWindowRes.AdvancedFactoryDefaultsButton,
                MainWindowRes.AdvancedRebootButton, MainWindowRes.AdvancedSaveButton,
                MainWindowRes.AdvancedSendData, MainWindowRes.AdvancedSendLineFeed,
            };
            Assert.Equal(captions.Length, captions.Distinct().Count());
            Assert.DoesNotContain(captions, c => c.StartsWith(MainWindowRes.AdvancedClearButton));
        }
    }
}
