/*
 * Confirms and submits a new appointment, reports the outcome, then returns to the navigation
 * root. The page binds to a view model passed in by the caller and takes its repository, exception
 * handler and dialog service from the XLabs resolver. On create, after confirmation, it submits
 * the view model's data with the typed comment. A "success" reply shows the booked date and an
 * optional consent notice; any other reply shows an error, and both paths pop to root.
 */
using System;
using Presentation.Forms.ViewModels;
using Xamarin.Forms;
using Presentation.Forms.Resources;
using Core.DomainServices;
using XLabs.Ioc;
using Presentation.Forms.DependencyServices;

namespace Presentation.Forms.Views
{
    public partial class AppointmentCreateSummaryPage : ContentPage
    {
        private readonly AppointmentCreateSummaryViewModel viewModel;
        private readonly ITK2Repository repository;

        public AppointmentCreateSummaryPage(AppointmentCreateSummaryViewModel viewModel)
        {
            InitializeComponent();
            this.viewModel = viewModel;
            this.repository = Resolver.Resolve<ITK2Repository>();
            this.ExceptionHandler = Resolver.Resolve<IExceptionHandler>();
            this.DialogService = Resolver.Resolve<IDialogService>();
            // ViewModel reads the field set above, so binding before that assignment would bind
            // null.
            BindingContext = this.ViewModel;
        }

        public AppointmentCreateSummaryViewModel ViewModel => this.viewModel;

        private IExceptionHandler ExceptionHandler { get; }

        private IDialogService DialogService { get; }

        private async void OnCreateButtonClicked(object sender, EventArgs e)
        {
            await this.ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                // Declining returns false, so nothing is submitted and the page stays open.
                if (await DisplayAlert(AppResources.AppointmentEditSummaryPage_Confirm_DialogTitle, AppResources.AppointmentCreateSummaryPage_Info_DialogMessage, AppResources.AppointmentEditSummaryPage_Confirm_ButtonText, AppResources.DialogService_PromptDialog_DefaultNegativeText))
                {
                    var result = await this.repository.AppointmentCreateSubmit(ViewModel.AppointmentNeed.PatientId,
                        ViewModel.AppointmentNeed.Id,
                        ViewModel.Appointment.Date,
                        commentEntry.Text,
                        ViewModel.Appointment.PersonelId,
                        ViewModel.Appointment.PersonelName);

                    // Only this exact string counts as success; any other reply, null included,
                    // takes the error branch.
                    if(result == "success")
                    {
                        await DisplayAlert(AppResources.Common_Success_DialogMessage, AppResources.AppointmentCreateSummaryPage_AppointmentCreated_DialogMessage + ViewModel.Appointment.DateString, AppResources.DialogService_PromptDialog_DefaultPositiveText);
                        // Awaited after the success alert closes and before popping, so the notice
                        // appears over this page.
                        await ShowConsentInfoOnBookingConfirmationAsync();
                        await this.Navigation.PopToRootAsync();
                    }
                    else
                    {
                        await DisplayAlert(AppResources.Common_ErrorTitle_ErrorMessage, AppResources.AppointmentCreateSummaryPage_AppointmentError_DialogMessage, AppResources.DialogService_PromptDialog_DefaultPositiveText);
                        await this.Navigation.PopToRootAsync();
                    }
                 }
            });
        }
        

        private async System.Threading.Tasks.Task ShowConsentInfoOnBookingConfirmationAsync()
        {
            // The appointment need's flag decides whether the consent notice is shown at all.
            if(ViewModel.AppointmentNeed.ShowConsentInfoOnBookingConfirmation)
            {
                await DialogService.ShowMessageAsync(AppResources.AppointmentCreatePage_ShowConsentInfoOnBookingConfirmation_DialogText, AppResources.Common_Info_DialogTitle, AppResources.Common_Confirm_ButtonText);
            }
        }
    }
}
