/*
 * Login screen that passes its view model and exception handler to the shared page base, and fades
 * the logo in whenever the page appears or the picker selection changes.
 */
#region

using System;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace Presentation.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPageBase
    {
        public LoginPage(LoginViewModel viewModel, IExceptionHandler exceptionHandler)
            : base(viewModel, exceptionHandler)
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            FadeInLogo();
        }

        private async void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            FadeInLogo();
        }

        private async void FadeInLogo()
        {
            // Any exception from the animation is swallowed, so a failed fade never reaches the
            // caller.
            try
            {
                // Starting from zero restarts the one-second fade, even if an earlier fade is
                // still running.
                Logo.Opacity = 0;
                await Logo.FadeTo(1, 1000);
            }
            catch (Exception e)
            {
                // ignored
            }
        }
    }
}
