using System.Linq;
using Bravilio.Mvvm.Domain;
using Bravilio.Mvvm.ViewModel;
using Xunit;

namespace CortexTools3.Tests
{
    /// <summary>
    /// The histories the clear history dialog offers. The registry that keeps them is Windows only,
    /// so only what runs without it is checked.
    /// </summary>
    public class ClearHistoryTests
    {
        [Fact]
        public void TheDialogOffersEachHistoryNameOnceWithTheTerminalsOwnList()
        {
            var terminalCommands = new MostRecentlyUsed(MRUType.MRUTerminalCommands);

            var dialog = new ClearHistoryDialogViewModel(terminalCommands);

            Assert.Equal(5, dialog.Histories.Select(history => history.Name).Distinct().Count());
            Assert.Equal(5, dialog.Histories.Count);
            Assert.Contains(terminalCommands, dialog.Histories);
        }

        [Fact]
        public void AHistoryNeverReadIsClearedWithoutReadingItsSavedEntries()
        {
            var history = new MostRecentlyUsed(MRUType.MRUDownloadFiles);

            history.Clear();

            Assert.Empty(history.Items);
        }
    }
}
