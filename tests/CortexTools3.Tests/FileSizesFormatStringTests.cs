/*
 * Checks the unit and one-decimal rounding of SizeSuffix.
 */
using System.Globalization;
using Bravilio.Mvvm.Domain;
using Xunit;

namespace CortexTools3.Tests
{
    public class FileSizesFormatStringTests
    {
        public FileSizesFormatStringTests()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// For example, 1048000 bytes is 0.9995 MB, which rounds up to 1.0 MB.
        /// </summary>
        [Theory]
        [InlineData(0, "0.0 bytes")]
        [InlineData(1536, "1.5 KB")]
        [InlineData(1048000, "1.0 MB")]
        [InlineData(-2048, "-2.0 KB")]
        public void SizeSuffixPicksTheUnitAndRoundsUpAcrossIt(long bytes, string expected)
        {
            Assert.Equal(expected, FileSizesFormatString.SizeSuffix(bytes));
        }
    }
}
