/*
 * Checks that TranslationService.Translate picks the Danish or English text by CurrentUICulture
 * and falls back to the third argument.
 */
using System.Globalization;
using Presentation.Forms.DependencyServices;
using Xunit;

namespace BookTand.Tests
{
    public class TranslationServiceTests
    {
        /// <summary>
        /// A Danish culture with empty Danish text gets the fallback and not the English text; a
        /// culture that is neither Danish nor English, such as German, also gets the fallback.
        /// </summary>
        [Theory]
        [InlineData("da-DK", "Dansk", "English", "Dansk")]
        [InlineData("en-GB", "Dansk", "English", "English")]
        [InlineData("da-DK", "", "English", "Standard")]
        [InlineData("de-DE", "Dansk", "English", "Standard")]
        public void PicksTheTextOfTheUiLanguageOrTheFallback(string culture, string danish, string english, string expected)
        {
            // The previous UI culture is restored in the finally block, so later code on the same
            // thread is not affected by the change.
            var previous = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo(culture);
            try
            {
                Assert.Equal(expected, new TranslationService().Translate(danish, english, "Standard"));
            }
            finally
            {
                CultureInfo.CurrentUICulture = previous;
            }
        }
    }
}
