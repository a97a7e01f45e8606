using System.Globalization;

namespace Presentation.Forms.DependencyServices
{
    /// <summary>
    /// Picks the Danish or English text by the current UI culture, and the fallback for other
    /// languages or when the picked text is empty.
    /// </summary>
    public class TranslationService : ITranslationService
    {
        public string Translate(string danishTranslation, string englishTranslation, string fallbackTranslation)
        {
            string translation;
            switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
            {
                case "da":
                    translation = danishTranslation;
                    break;
                case "en":
                    translation = englishTranslation;
                    break;
                default:
                    translation = null;
                    break;
            }

            return string.IsNullOrEmpty(translation) ? fallbackTranslation : translation;
        }
    }
}
