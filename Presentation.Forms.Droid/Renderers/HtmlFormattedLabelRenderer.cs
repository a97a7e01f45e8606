/*
 * Android renderer for HtmlFormattedLabel that parses the label's Text as HTML and shows it as
 * styled spannable text. It does this on every property change of the element.
 */
using Android.Content;
using Android.Text;
using Android.Widget;
using Presentation.Forms.Droid.Renderers;
using Presentation.Forms.Renderers;
using System;
using System.ComponentModel;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(HtmlFormattedLabel), typeof(HtmlFormattedLabelRenderer))]

namespace Presentation.Forms.Droid.Renderers
{
    public class HtmlFormattedLabelRenderer : LabelRenderer
    {

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Any exception raised while applying the text is swallowed, and the view keeps
            // whatever text it had.
            try
            {
                var element = Element as HtmlFormattedLabel;
                if (element == null)
                    return;

#pragma warning disable 618
                // The one-argument Html.FromHtml is obsolete, so warning 618 is suppressed around
                // this call.
                Control.SetText(Html.FromHtml(element.Text), TextView.BufferType.Spannable);
#pragma warning restore 618
            }
            catch (Exception)
            {
            }
        }
    }
}
