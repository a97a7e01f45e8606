using System.Globalization;
using System.Threading;
using Presentation.Forms.Globalization;

namespace Presentation.Forms.Droid.Globalization
{
    /// <summary>
    /// The app culture follows the device's language; a device without one gets the default culture.
    /// </summary>
    public class Localize : ILocalize
    {
        public Localize(string defaultCultureString)
        {
            DefaultCultureString = defaultCultureString;
        }

        public string DefaultCultureString { get; }

        public CultureInfo GetCurrentCultureInfo()
        {
            var deviceCulture = CultureInfo.CurrentUICulture;
            return string.IsNullOrEmpty(deviceCulture.Name) ? new CultureInfo(DefaultCultureString) : deviceCulture;
        }

        /// <summary>
        /// Sets the culture of the calling thread, the UI thread, where the app formats and looks up text.
        /// </summary>
        public void SetLocale(CultureInfo cultureInfo)
        {
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }
    }
}
