/*
 * Subclasses the Xamarin.Forms Label without adding any members, so it behaves just like a plain
 * Label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Renderers
{
    public class CustomLabel : Label
    {
        public CustomLabel(): base()
        {
        }
    }
}
