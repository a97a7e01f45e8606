/*
 * Code-behind for a list cell whose constructor loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsentViewCell
    {
        public ConsentViewCell()
        {
            InitializeComponent();
        }
    }
}
