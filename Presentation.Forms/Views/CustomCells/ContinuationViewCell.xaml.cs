/*
 * Code-behind for a list cell whose layout is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContinuationViewCell : ViewCell
    {
        public ContinuationViewCell()
        {
            // Builds the XAML-declared views; without this call the cell shows nothing.
            InitializeComponent();
        }
    }
}
