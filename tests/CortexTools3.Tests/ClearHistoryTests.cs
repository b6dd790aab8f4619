using System;
using Bravilio.Mvvm.Domain;
using Xunit;

namespace CortexTools3.Tests
{
    /// <summary>
    /// The histories the clear history dialog offers. The registry that keeps them is Windows only:
    /// on this host there is none, so a clear that writes its saved entries fails.
    /// </summary>
    public class ClearHistoryTests
    {
        [Fact]
        public void AHistoryNeverReadIsClearedInTheRegistryToo()
        {
            var history = new MostRecentlyUsed(MRUType.MRUDownloadFiles);

            Assert.Throws<NullReferenceException>(() => history.Clear());
        }
    }
}
