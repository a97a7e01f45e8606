/*
 * Shows an appointment's cancellation summary, bound to the caller's view model, and on
 * confirmation submits the cancellation through the resolved repository, reports the result in an
 * alert and returns to the root page.
 */
using System;
using Xamarin.Forms;
using XLabs.Ioc;
using Presentation.Forms.Resources;
using Presentation.Forms.ViewModels;
using Presentation.Forms.DependencyServices;
using Core.DomainServices;

namespace Presentation.Forms.Views
{
	public partial class AppointmentCancelSummaryPage : ContentPage
	{
		private readonly AppointmentViewModel viewModel;
		private readonly ITK2Repository repository;

		public AppointmentCancelSummaryPage(AppointmentViewModel viewModel)
		{
			InitializeComponent();

			this.viewModel = viewModel;
			// Both services come from the XLabs resolver, so they must be registered before this
			// page is built.
			this.repository = Resolver.Resolve<ITK2Repository>();
			this.ExceptionHandler = Resolver.Resolve<IExceptionHandler>();

			BindingContext = ViewModel;
		}


		public AppointmentViewModel ViewModel => viewModel;
		private IExceptionHandler ExceptionHandler { get; }


		private async void OnConfirmButtonClicked(object sender, EventArgs e) => await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
		{
			// Non-editable appointments are never submitted, and the page stays open after the
			// notice.
			if (ViewModel.IsEditable)
			{
				var result = await repository.AppointmentCancelSubmit(ViewModel.Id);

				// Only the exact string "success" counts; any other result, null included, shows
				// the error alert, and both branches pop to root.
				if (result == "success")
				{
					await DisplayAlert(AppResources.AppointmentCancelSummaryPage_AppointmentCancellation_DialogTitle, AppResources.AppointmentCancelSummaryPage_AppointmentCancellation_DialogMessage, AppResources.DialogService_PromptDialog_DefaultPositiveText);
					await Navigation.PopToRootAsync();
				}
				else
				{
					await DisplayAlert(AppResources.AppointmentCancelSummaryPage_AppointmentCancellationError_DialogTitle, AppResources.AppointmentCancelSummaryPage_AppointmentCancellationError_DialogMessage, AppResources.DialogService_PromptDialog_DefaultPositiveText);
					await Navigation.PopToRootAsync();
				}
			}
			else
			{
				await DisplayAlert(AppResources.Common_IsEditable_DialogTitle, AppResources.Common_IsEditable_DialogMessage, AppResources.DialogService_PromptDialog_DefaultPositiveText);
			}
		});
	}
}
