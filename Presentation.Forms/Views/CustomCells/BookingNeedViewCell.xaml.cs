/*
 * Code-behind for a list cell that builds its view from the compiled XAML at construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BookingNeedViewCell
    {
        public BookingNeedViewCell()
        {
            InitializeComponent();
        }
    }
}
