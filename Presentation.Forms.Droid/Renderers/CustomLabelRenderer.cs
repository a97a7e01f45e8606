/*
 * Android renderer for CustomLabel that swaps the native text view's typeface for a font loaded
 * from the app's assets.
 */
using Android.Content;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using Android;

[assembly: ExportRenderer(typeof(Presentation.Forms.Renderers.CustomLabel), typeof(Presentation.Forms.Droid.Renderers.CustomLabelRenderer))]

namespace Presentation.Forms.Droid.Renderers
{
    public class CustomLabelRenderer : LabelRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            // Control is the native view and can be null, so the typeface is set only once it
            // exists.
            if (Control != null)
            {
                Control.Typeface = Typeface.CreateFromAsset(Context.Assets, "FontAwesome.otf");
            }

        }
    }
}
