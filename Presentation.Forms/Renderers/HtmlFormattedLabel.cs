/*
 * Subclasses the Xamarin.Forms Label with only a parameterless constructor that calls the base
 * constructor, adding no behaviour of its own.
 */
using Xamarin.Forms;

namespace Presentation.Forms.Renderers
{
    public class HtmlFormattedLabel : Label
    {
        public HtmlFormattedLabel(): base()
        {
        }
    }
}
