/*
 * Checks how AppVersionSettings turns a backend version string into the 2.7-and-above and
 * 2.8-and-above flags, and what FillSettings does for an older backend.
 */
using Presentation.Forms.Business;
using Xunit;

namespace BookTand.Tests
{
    public class AppVersionSettingsTests
    {
        /// <summary>
        /// The 2.10 row shows that versions compare by number and not as text: as a string 2.10
        /// would sort before 2.8, yet both checks pass. 2.6.9 stays below 2.7 despite its extra
        /// part.
        /// </summary>
        [Theory]
        [InlineData("2.6.9", false, false)]
        [InlineData("2.7", true, false)]
        [InlineData("2.8", true, true)]
        [InlineData("2.10", true, true)]
        public void BackendVersionDecidesTheFeatureLevels(string version, bool is27, bool is28)
        {
            var settings = new AppVersionSettings();

            Assert.Equal(is27, settings.IsMunicipalityCompatibleWith27AndAboveCheck(version));
            Assert.Equal(is28, settings.IsMunicipalityCompatibleWith28AndAboveCheck(version));
        }

        [Fact]
        public void BelowTwoSevenTheFlagsAreClearedAndTheMobileSettingsLeftAlone()
        {
            var settings = new AppVersionSettings { HasConsentLicense = true, IsMunicipalityCompatibleWith28AndAbove = true };

            // Null as the first argument does not throw for a version below 2.7. The flags set
            // beforehand are cleared, but HasConsentLicense keeps the value from the initializer.
            settings.FillSettings(null, "2.6");

            Assert.False(settings.IsMunicipalityCompatibleWith27AndAbove || settings.IsMunicipalityCompatibleWith28AndAbove);
            Assert.True(settings.HasConsentLicense);
        }
    }
}
