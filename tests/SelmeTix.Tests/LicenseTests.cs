/*
 * Checks licence status when no licence file exists, using only the ValidUntil date from the
 * configuration.
 */
using SelmeTix.LicenseCore;

namespace SelmeTix.Tests
{
    // No licence key is made here: every case runs without one.
    public class LicenseTests
    {
        [Fact]
        public void NoLicenseFile_IsNotRegisteredAndExpired()
        {
            // The default licence path must not exist, or this case cannot hold.
            Assert.False(File.Exists(LicenseManager.LicenseFile));
            var manager = new LicenseManager(new ExtraLicenseConfiguration());

            Assert.Equal(LicenseStatus.NotRegistered, manager.GetStatus());
            Assert.True(manager.IsExpired());
        }

        /// <summary>
        /// The end date itself still counts: today and later give Trial, while yesterday gives
        /// NotRegistered and IsExpired true. IsRegistered stays false in every case.
        /// </summary>
        [Theory]
        [InlineData(10, LicenseStatus.Trial, false)]
        [InlineData(0, LicenseStatus.Trial, false)]
        [InlineData(-1, LicenseStatus.NotRegistered, true)]
        public void ValidUntilWithoutKey(int days, LicenseStatus status, bool expired)
        {
            var config = new LicenseConfiguration { ValidUntil = DateTime.Today.AddDays(days).ToString("yyyy-MM-dd") };
            var manager = new LicenseManager(config);

            Assert.Equal(status, manager.GetStatus());
            Assert.Equal(expired, manager.IsExpired());
            Assert.False(manager.IsRegistered());
        }
    }
}
