/*
 * Code-behind for the registration page: it passes a RegisterViewModel and an exception handler to
 * ContentPageBase, then builds its compiled XAML layout.
 */
using Core.DomainModels;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.ViewModels;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPageBase
    {
        public RegisterPage(RegisterViewModel viewModel, IExceptionHandler exceptionHandler)
            : base(viewModel, exceptionHandler)
        {
            // Loads the controls declared in the XAML, after the base constructor has already
            // received the view model and handler.
            this.InitializeComponent();
        }
    }
}
