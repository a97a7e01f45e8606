/*
 * Shows one appointment, reloading its view model each time the page appears. Edit and cancel taps
 * open the edit page or the cancel summary page only when the view model's flags allow it, and
 * otherwise show an explanatory alert.
 */
using Presentation.Forms.ViewModels;
using Presentation.Forms.Resources;
using System;
using Xamarin.Forms;
using Presentation.Forms.Components;
using System.Threading.Tasks;
using XLabs.Ioc;
using Core.DomainServices;
using Core.DomainModels;

namespace Presentation.Forms.Views
{
    public partial class AppointmentDetailsPage : AppointmentsPageBase
    {
        readonly AppointmentViewModel viewModel;
        readonly ITK2Repository repository;

        public AppointmentDetailsPage(AppointmentViewModel appointment)
        {
            InitializeComponent();
            viewModel = appointment;
            repository = Resolver.Resolve<ITK2Repository>();
            // XAML bindings read from the view model passed in by the caller.
            BindingContext = ViewModel;
        }

        public AppointmentViewModel ViewModel { get { return viewModel; } }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, including when returning from a pushed edit or cancel
            // page.
            await ViewModel.LoadAsync();

        }

        /// <summary>
        /// The move-limit check comes first, so when both checks fail the user sees only the
        /// move-limit alert; each failing check alerts and returns false.
        /// </summary>
        async Task<bool> IsEditableAsync()
        {
            if (ViewModel.MaxMoveExceeded)
            {
                await DisplayAlert(AppResources.Common_ErrorTitleMaxMoveExceeded_ErrorMessage,
                              AppResources.Common_IsMaxMoveExceeded_DialogMessage,
                              AppResources.Common_Confirm_ButtonText);
                return false;
            }

            if (!ViewModel.IsEditable)
            {
                await DisplayAlert(AppResources.Common_ErrorTitle_ErrorMessage,
                              AppResources.Common_IsEditable_DialogMessage,
                              AppResources.Common_Confirm_ButtonText);
                return false;
            }

            return true;
        }

        async void OnEditClicked(object sender, EventArgs e)
        {
            if (await IsEditableAsync())
                await Navigation.PushAsync(new AppointmentEditPage(new AppointmentEditViewModel(ViewModel)));
        }

        async void OnCancelAppointmentButtonClicked(object sender, EventArgs e)
        {
            // Cancelling needs the move limit not exceeded plus either flag; for example,
            // MaxMoveExceeded false, IsEditable false and IsCancelable true still opens the
            // summary page.
            if (!ViewModel.MaxMoveExceeded && (ViewModel.IsEditable || ViewModel.IsCancelable))
                await Navigation.PushAsync(new AppointmentCancelSummaryPage(ViewModel));
            else
                await ShowEditOrCancelDialog();
        }

        async Task ShowEditOrCancelDialog()
        {
            // Reaching the else branch while cancelable means the move limit blocked the cancel,
            // so that alert is shown instead.
            if (!ViewModel.IsCancelable)
                await DisplayAlert(AppResources.Common_IsEditable_DialogTitle,
                              AppResources.Common_IsCancelable_DialogTitle,
                              AppResources.DialogService_PromptDialog_DefaultPositiveText);
            else
                await DisplayAlert(AppResources.Common_ErrorTitleMaxMoveExceeded_ErrorMessage,
                              AppResources.Common_IsMaxMoveExceeded_DialogMessage,
                              AppResources.DialogService_PromptDialog_DefaultPositiveText);
        }
    }
}
