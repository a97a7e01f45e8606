/*
 * Contract for reading the default culture string and the current CultureInfo, and for setting the
 * locale.
 */
using System.Globalization;

namespace Presentation.Forms.Globalization
{
	public interface ILocalize
	{
		string DefaultCultureString { get; }
		CultureInfo GetCurrentCultureInfo();
		void SetLocale(CultureInfo cultureInfo);
	}
}
