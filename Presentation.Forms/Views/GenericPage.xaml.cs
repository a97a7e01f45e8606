/*
 * Code-behind for a partial page whose constructor does nothing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Views
{
    public partial class GenericPage
	{
		public GenericPage ()
		{
		}
	}
}
