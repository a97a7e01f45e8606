/*
 * Code-behind for a list cell whose views are declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HealthSchemeViewCell : ViewCell
    {
        public HealthSchemeViewCell()
        {
            // Loads the compiled XAML layout into this cell; otherwise it stays empty.
            InitializeComponent();
        }
    }
}
