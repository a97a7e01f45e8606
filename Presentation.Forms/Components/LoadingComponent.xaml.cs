/*
 * Builds a content view whose contents come entirely from its XAML markup.
 */
using Presentation.Forms.Globalization;
using Xamarin.Forms;

namespace Presentation.Forms.Components
{
	public partial class LoadingComponent : ContentView
	{
		public LoadingComponent()
		{
			this.InitializeComponent();
		}
	}
}
