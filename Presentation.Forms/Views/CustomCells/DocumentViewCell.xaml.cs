/*
 * Code-behind for a list cell whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DocumentViewCell : ViewCell
    {
        public DocumentViewCell()
        {
            // Creates the XAML-declared child views; the cell's content stays empty without it.
            InitializeComponent();
        }
    }
}
