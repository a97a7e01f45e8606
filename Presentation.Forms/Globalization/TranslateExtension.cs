using System;
using Presentation.Forms.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Globalization
{
    /// <summary>
    /// Gives the AppResources text of the key in Text, in AppResources.Culture. Text is the content
    /// property, so XAML may write the key without "Text=".
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            return AppResources.ResourceManager.GetString(Text, AppResources.Culture);
        }
    }
}
