/*
 * Code-behind for a XAML-defined list cell; its constructor only loads the compiled layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Presentation.Forms.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopLevelViewCell : ViewCell
    {
        public TopLevelViewCell()
        {
            InitializeComponent();
        }
    }
}
