/*
 * Builds the about page from compiled XAML and hands its view model and exception handler to the
 * shared page base.
 */
using Presentation.Forms.ViewModels;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPageBase
    {
        public AboutPage(AboutViewModel viewModel,
                         Presentation.Forms.DependencyServices.IExceptionHandler exceptionHandler)
            : base(viewModel, exceptionHandler)
        {
            // Loads the page's compiled XAML, after the base constructor has run.
            InitializeComponent();
        }
    }
}
