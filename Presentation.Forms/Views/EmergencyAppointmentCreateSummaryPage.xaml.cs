/*
 * Shows a summary of an emergency appointment being created, and submits it once the user
 * confirms. The constructor resolves the repository, exception handler and dialog service from the
 * XLabs resolver, and binds the page to the given view model. When the create button is pressed, a
 * confirmation alert comes first. The repository submit call then sends the appointment's patient,
 * staff and date with the comment entry text. Only the exact string "success" counts as success;
 * both outcomes pop back to the navigation root.
 */
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Resources;
using Presentation.Forms.ViewModels;
using Core.DomainServices;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmergencyAppointmentCreateSummaryPage : ContentPage
    {
        private readonly EmergencyAppointmentCreateSummaryViewModel viewModel;
        private readonly ITK2Repository repository;
        public EmergencyAppointmentCreateSummaryPage(EmergencyAppointmentCreateSummaryViewModel viewModel)
        {
            InitializeComponent();
            this.viewModel = viewModel;
            repository = XLabs.Ioc.Resolver.Resolve<ITK2Repository>();
            ExceptionHandler = XLabs.Ioc.Resolver.Resolve<IExceptionHandler>();
            DialogService = XLabs.Ioc.Resolver.Resolve<IDialogService>();
            BindingContext = ViewModel;
        }

        public EmergencyAppointmentCreateSummaryViewModel ViewModel => viewModel;
        private IExceptionHandler ExceptionHandler { get; }
        private IDialogService DialogService { get; }

        private async void OnCreateButtonClicked(object sender, EventArgs e)
        {
            // Wrapping the whole flow sends exceptions from the alerts or the submit call to the
            // exception handler, so they do not escape this async void handler.
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                var confirmed = await DisplayAlert(AppResources.AppointmentEditSummaryPage_Confirm_DialogTitle,
                    AppResources.AppointmentCreateSummaryPage_Info_DialogMessage,
                    AppResources.AppointmentEditSummaryPage_Confirm_ButtonText,
                    AppResources.DialogService_PromptDialog_DefaultNegativeText);
                // Declining leaves the page open and submits nothing.
                if (confirmed)
                {
                    var result = await repository.AppointmentEmergencyCreateSubmitAsync(
                        ViewModel.Appointment.PatientId,
                        ViewModel.Appointment.PersonelId,
                        ViewModel.Appointment.PersonelName,
                        ViewModel.Appointment.Date,
                        commentEntry.Text
                    );
                    // The comparison is exact and case-sensitive, so any other string, including
                    // null, takes the error branch.
                    if (result == "success")
                    {
                        await DisplayAlert(AppResources.Common_Success_DialogMessage,
                            AppResources.AppointmentCreateSummaryPage_AppointmentCreated_DialogMessage + ViewModel.Appointment.DateString,
                            AppResources.DialogService_PromptDialog_DefaultPositiveText);
                        // Awaited before navigating, so the consent notice is dismissed while this
                        // page is still shown.
                        await ShowConsentInfoOnBookingConfirmationAsync();
                        await Navigation.PopToRootAsync(true);
                    }
                    else {
                        await DisplayAlert(AppResources.Common_ErrorTitle_ErrorMessage,
                            AppResources.AppointmentCreateSummaryPage_AppointmentError_DialogMessage,
                            AppResources.DialogService_PromptDialog_DefaultPositiveText);
                        await Navigation.PopToRootAsync(true);
                    }


                }
            });
        }

        private async Task ShowConsentInfoOnBookingConfirmationAsync()
        {
            // Only the appointment's flag decides whether the notice appears; the caller runs this
            // after a successful submit.
            if (ViewModel.Appointment.ShowConsentInfoOnBookingConfirmation)
            {
                await DialogService.ShowMessageAsync(
                    AppResources.AppointmentCreatePage_ShowConsentInfoOnBookingConfirmation_DialogText, 
                    AppResources.Common_Info_DialogTitle,
                    AppResources.Common_Confirm_ButtonText);
            }
        }
    }
}
