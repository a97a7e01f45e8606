using Xamarin.Forms;

namespace BookTand.Tests.Harness
{
    public sealed partial class AppDriver
    {
        /// <summary>Touches the check box and checks it.</summary>
        public void Check(CheckBox box)
        {
            Touch(() => ((IElementController)box).SetValueFromRenderer(CheckBox.IsCheckedProperty, true));
        }
    }
}
