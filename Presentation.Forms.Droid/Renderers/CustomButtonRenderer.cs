/*
 * Registers a renderer for every Xamarin.Forms Button that adds nothing to the stock Android
 * ButtonRenderer.
 */
using Android.Content;
using Presentation.Forms.Droid.Renderers;
using Presentation.Forms.Renderers;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Button), typeof(CustomButtonRenderer))]

namespace Presentation.Forms.Droid.Renderers
{
    public class CustomButtonRenderer : ButtonRenderer
    {

    }
}
