/*
 * Code-behind for a list cell whose layout is supplied by compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Views.CustomCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReminderViewCell : ViewCell
    {
        public ReminderViewCell()
        {
            // Instantiates the views declared in XAML; skipping it leaves the cell blank.
            InitializeComponent();
        }
    }
}
