/*
 * Builds a stack layout whose children come entirely from its XAML markup.
 */
using Presentation.Forms.Globalization;
using Xamarin.Forms;

namespace Presentation.Forms.Components
{
	public partial class RefreshComponent : StackLayout
	{
		public RefreshComponent()
		{
			this.InitializeComponent();
		}
	}
}
