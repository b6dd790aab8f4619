using Bravilio.Mvvm.Domain;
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
        public void AHistoryNeverReadIsClearedWithoutReadingItsSavedEntries()
        {
            var history = new MostRecentlyUsed(MRUType.MRUDownloadFiles);

            history.Clear();

            Assert.Empty(history.Items);
        }
    }
}
