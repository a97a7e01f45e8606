/*
 * Code-behind for a XAML-compiled contact page that passes its view model and exception handler to
 * the shared page base and resets its title whenever the page disappears.
 */
using Presentation.Forms.DependencyServices;
using Presentation.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AppResources = Presentation.Forms.Resources.AppResources;

namespace Presentation.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactPage : ContentPageBase
    {
        public ContactPage(ContactViewModel viewModel, ExceptionHandler exceptionHandler)
            : base(viewModel, exceptionHandler)
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Runs after the base handler, so whatever title the page had while visible is
            // replaced by the localized contact title before it is shown again.
            Title = AppResources.ContactPage_Contact_PageTitle;
        }
    }
}
