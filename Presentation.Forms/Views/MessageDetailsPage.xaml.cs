/*
 * Displays one message: the constructor binds the page to the given message view model, resolves
 * the app version settings and a repository through the XLabs resolver, and marks the message
 * read. A tap either loads the attachment through the view model or shows an alert.
 */
namespace Presentation.Forms.Views
{
    using Presentation.Forms.ViewModels;
    using Xamarin.Forms.Xaml;
    using System;
    using XLabs.Ioc;
    using Core.DomainServices;
    using Business;
    using Resources;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageDetailsPage
    {
        private readonly MessageViewModel viewModel;
        private readonly ITK2Repository repository;
        private readonly IAppVersionSettings appVersionSettings;

        public MessageDetailsPage(MessageViewModel message, string personId)
        {
            this.InitializeComponent();

            this.viewModel = message;
            this.BindingContext = this.ViewModel;
            this.repository = Resolver.Resolve<ITK2Repository>();
            this.appVersionSettings = Resolver.Resolve<IAppVersionSettings>();
            // The message is marked read when the page is constructed, not when it appears.
            message.Read = true;
        }

        public MessageViewModel ViewModel => this.viewModel;

        private async void OnTapGestureRecognizerTapped(object sender, EventArgs args)
        {
            // If the settings do not report compatibility, the attachment is not requested and a
            // one-button alert is shown instead.
            if (appVersionSettings.IsMunicipalityCompatibleWith28AndAbove)
            {
                await viewModel.GetAttachment();
            }
            else
            {
                await DisplayAlert(AppResources.MessageDetailsPage_Attachments_DialogTitle, AppResources.MessageDetailsPage_Attachments_DialogMessage, AppResources.DialogService_PromptDialog_DefaultPositiveText);
            }
        }
    }
}
