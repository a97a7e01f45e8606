/*
 * Returns a string given Danish, English and fallback translations.
 */
namespace Presentation.Forms.DependencyServices
{
	public interface ITranslationService
	{
		string Translate(string danishTranslation, string englishTranslation, string fallbackTranslation);
	}
}
