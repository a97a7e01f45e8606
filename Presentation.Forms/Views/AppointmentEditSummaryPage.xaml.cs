/*
 * Shows a summary of a change to an existing appointment and submits the change once the user
 * confirms. The constructor resolves a repository and an exception handler from the XLabs
 * container and binds the page and a length-validation behavior to the view model. Each time the
 * page appears it recomputes how many comment characters remain. On confirm it checks that the
 * appointment may be edited, asks for confirmation, sends the appointment id, new personnel, date
 * and typed comment to the repository, reports the outcome and returns to the root page.
 */
using Presentation.Forms.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;
using Core.DomainServices;
using ZXing.Net.Mobile.Forms;
using Presentation.Forms.Resources;
using Presentation.Forms.DependencyServices;

namespace Presentation.Forms.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AppointmentEditSummaryPage : ContentPage
	{
        private readonly AppointmentEditSummaryViewModel viewModel;
        private readonly ITK2Repository repository;
        /// <summary>
        /// Total comment budget; OnAppearing subtracts the existing comment's length from it.
        /// </summary>
        private static readonly int MaxDefaultCommentLength = 230;

        public AppointmentEditSummaryPage(AppointmentEditSummaryViewModel viewModel)
        {
			InitializeComponent();
            this.viewModel = viewModel;
            // Resolved here, so both services must be registered in the container before the page
            // is constructed.
            repository = Resolver.Resolve<ITK2Repository>();
            ExceptionHandler = Resolver.Resolve<IExceptionHandler>();
            BindingContext = ViewModel;
            // Set explicitly because a behavior does not take on the page's BindingContext by
            // itself.
            EntryLengthValidatorBehavior.BindingContext = ViewModel;
        }

        public AppointmentEditSummaryViewModel ViewModel
        {
            get => viewModel;
        }

        private IExceptionHandler ExceptionHandler { get; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Recomputed on every appearance: a 30-character existing comment leaves 230 - 30 =
            // 200, and a null comment leaves the full 230.
            if (ViewModel.AppointmentEdit.Comment != null)
            {
                ViewModel.MaxRemainingCommentLength = MaxDefaultCommentLength - ViewModel.AppointmentEdit.Comment.Length;
            }
            else
            {
                ViewModel.MaxRemainingCommentLength = MaxDefaultCommentLength;
            }
        }

        private async void OnConfirmButtonClicked(object sender, EventArgs e)
        {
            // The whole flow runs inside the wrapper, because an async void event handler gives
            // its caller no task through which to observe failures.
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                if (ViewModel.AppointmentEdit.IsEditable)
                {
                    var result = await DisplayAlert(
                        AppResources.AppointmentEditSummaryPage_Confirm_DialogTitle,
                        AppResources.AppointmentCreateSummaryPage_Info_DialogMessage,
                        AppResources.AppointmentEditSummaryPage_Confirm_ButtonText,
                        AppResources.DialogService_PromptDialog_DefaultNegativeText);
                    // Declining the dialog submits nothing and leaves the page open.
                    if (result)
                    {
                        // Sends the comment as currently typed in the entry, not the comment
                        // stored on the view model.
                        var response = await repository.AppointmentEditSubmit(ViewModel.AppointmentEdit.Id, ViewModel.AppointmentNew.PersonelId, ViewModel.AppointmentNew.Date, commentEntry.Text);
                        // Only the exact string "success" counts as a completed change, and any
                        // other response shows the error dialog; both outcomes then return to the
                        // root page.
                        if (response == "success")
                        {
                            await DisplayAlert(
                                AppResources.AppointmentEditSummaryPage_AppointmentChanged_DialogTitle,
                                AppResources.AppointmentEditSummaryPage_AppointmentChanged_DialogMessage + ViewModel.AppointmentNew.DateString,
                                AppResources.DialogService_PromptDialog_DefaultPositiveText);
                            await Navigation.PopToRootAsync();
                        }
                        else
                        {
                            await DisplayAlert(
                                AppResources.AppointmentEditSummaryPage_AppointmentNotChanged_DialogTitle,
                                AppResources.AppointmentEditSummaryPage_AppointmentError_DialogMessage,
                                AppResources.DialogService_PromptDialog_DefaultPositiveText);
                            await Navigation.PopToRootAsync();
                        }
                    }
                }
                else
                {
                    await DisplayAlert(
                        AppResources.Common_IsEditable_DialogTitle,
                        AppResources.Common_IsEditable_DialogMessage,
                        AppResources.DialogService_PromptDialog_DefaultPositiveText);
                }
                
            });
        }
    }
}
