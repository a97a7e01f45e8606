/*
 * Shows a list of appointment needs bound to the view model passed in, and a tap on a need either
 * opens a page to create an appointment or shows a dialog explaining why it can't. The user
 * session, dialog and app-version services are resolved from the XLabs container in the
 * constructor, so they must be registered before the page is built. On every appearance after the
 * first, the page pops its navigation stack back to root. It then shows either the list or an
 * access-level error message, depending on a session flag.
 */
namespace Presentation.Forms.Views
{
    using System;
    using System.Threading.Tasks;
    using Business;
    using ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    using XLabs.Ioc;
    using DependencyServices;
    using Core.DomainServices;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppointmentNeedsPage : ContentPage
    {
        private readonly AppointmentNeedsListViewModel viewModel;

        /// <summary>
        /// Stays false until the first OnAppearing, so later appearances can be told apart from the
        /// first.
        /// </summary>
        bool isLoaded;

        public AppointmentNeedsPage(AppointmentNeedsListViewModel needs)
        {
            InitializeComponent();
            
            UserSession = Resolver.Resolve<ITK2UserSession>();
            DialogService = Resolver.Resolve<IDialogService>();
            AppVersionSettings = Resolver.Resolve<IAppVersionSettings>();

            viewModel = needs;
            BindingContext = ViewModel;
        }

        public AppointmentNeedsListViewModel ViewModel => viewModel;

        private ITK2UserSession UserSession { get; }

        private IDialogService DialogService { get; }

        private IAppVersionSettings AppVersionSettings { get; }

        bool IsLoaded
        {
            get
            {
                return isLoaded;
            }

            set
            {
                if (isLoaded == value)
                {
                    return;
                }

                isLoaded = value;
                OnPropertyChanged(nameof(IsLoaded));
            }
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Runs before the visibility checks, so pages pushed from here are popped first.
            await ReloadViewOnReappear();

            if (UserSession.ShowAppointmentPage)
            {
                needsListView.IsVisible = true;
                AccessLevelErrorMessage.IsVisible = false;
            }
            else
            {
                needsListView.IsVisible = false;
                AccessLevelErrorMessage.IsVisible = true;
            }

            // Clears the row highlight left over from the last tap.
            needsListView.SelectedItem = null;
        }

        private async Task ReloadViewOnReappear()
        {
            // On the first appearance nothing is popped. On later ones, for example after
            // returning from AppointmentCreatePage, the stack goes back to root.
            if (IsLoaded)
            {
                await Navigation.PopToRootAsync();
            }

            IsLoaded = true;
        }

        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on items that are not an AppointmentNeedViewModel are ignored.
            if (e.Item is AppointmentNeedViewModel needViewModel)
            {
                // Only settings compatible with version 27 and above run the extra checks.
                if (AppVersionSettings.IsMunicipalityCompatibleWith27AndAbove)
                {
                    await this.ValidateAndNavigateVersion27AndAboveAsync(needViewModel);
                }
                else
                {
                    await this.ValidateAndNavigateAsync(needViewModel);
                }
            }
        }

        /// <summary>
        /// Checks run in order, and the first one that fails shows its dialog and returns without
        /// navigating. For example, an item needing confirmation never reaches the health-scheme
        /// age check.
        /// </summary>
        Task ValidateAndNavigateVersion27AndAboveAsync(AppointmentNeedViewModel item)
        {
            if (item.RequiresConfirmation)
            {
                return this.DialogService
                                .ShowMessageAsync(Presentation.Forms.Resources.AppResources.Common_HealthSchemeConfirmation_DialogText, "Fejl", "Ok");
            }

            // A null IsHealthSchemeTooOld is treated as not too old.
            if (item.IsHealthSchemeTooOld == true)
            {
                return this.DialogService
                                .ShowMessageAsync("Heldbredsskemaet for denne patient er udløbet. Venligst opdater helbredsskemaet på Helbredsskemasiden.", Presentation.Forms.Resources.AppResources.Common_ErrorTitle_ErrorMessage, Presentation.Forms.Resources.AppResources.Common_Confirm_ButtonText);
            }

            // A null IsConsentSet counts as missing consent, while a null HasConsentLicense skips
            // this check.
            if (item.IsConsentSet != true &&
                 this.AppVersionSettings.HasConsentLicense == true)
            {
                return this.DialogService
                                .ShowMessageAsync("Du mangler at give samtykke for denne patient på profilsiden.", Presentation.Forms.Resources.AppResources.Common_ErrorTitle_ErrorMessage, Presentation.Forms.Resources.AppResources.Common_Confirm_ButtonText);
            }

            return Navigation.PushAsync(new AppointmentCreatePage(new AppointmentCreateViewModel(item)));
        }

        /// <summary>
        /// Used for settings below version 27, with no confirmation, health-scheme or consent
        /// checks.
        /// </summary>
        Task ValidateAndNavigateAsync(AppointmentNeedViewModel item)
        {
            return Navigation.PushAsync(new AppointmentCreatePage(new AppointmentCreateViewModel(item)));
        }
    }
}
