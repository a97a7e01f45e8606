/*
 * Shows the emergency-appointment patients bound from the given view model and opens a create page
 * for a tapped patient. The dialog service and version settings are resolved once in the
 * constructor. The first appearance only marks the page as loaded; each later appearance pops the
 * navigation stack back to root. A tap on a patient is either checked against health-scheme and
 * consent rules first or navigated straight away, depending on the municipality version setting.
 */
using Presentation.Forms.Business;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;

namespace Presentation.Forms.Views
{
    public partial class EmergencyAppointmentPatientsPage : ContentPage
    {
        /// <summary>
        /// Backing flag for IsLoaded, false until the page first appears.
        /// </summary>
        bool isLoaded;

        private bool IsLoaded
        {
            get => isLoaded;
            // Raises a property change only when the value actually changes.
            set
            {
                if (isLoaded == value) {
                    return;
                }

                isLoaded = value;
                OnPropertyChanged();
            }
        }

        public EmergencyAppointmentPatientsPage(EmergencyAppointmentPatientsViewModel viewModel)
        {
            InitializeComponent();

            BindingContext = viewModel;
            
            DialogService = Resolver.Resolve<IDialogService>();
            AppVersionSettings = Resolver.Resolve<IAppVersionSettings>();
        }

        private IDialogService DialogService { get; }
        private IAppVersionSettings AppVersionSettings { get; }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Awaited before clearing the selection, so the pop to root (on later appearances)
            // finishes first.
            await ReloadViewOnReappear();

            // The ListView doesn't clear it's SelectedItem, so I have to do it manually.
            patientsListView.SelectedItem = null;
        }
        
        async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on any item that is not a patient view model are ignored.
            if (e.Item is EmergencyAppointmentPatientViewModel item) {
                if (AppVersionSettings.IsMunicipalityCompatibleWith27AndAbove) {
                    await ValidateAndNavigateVersion27AndAboveAsync(item);
                } else {
                    await ValidateAndNavigateAsync(item);
                }
            }
        }

        async Task ReloadViewOnReappear()
        {
            // Any appearance after the first, such as returning from the create page, pops to
            // root.
            if (IsLoaded) {
                await Navigation.PopToRootAsync();
            } else {
                // The first time that the view appears, nothing should be reloaded
                IsLoaded = true;
            }
        }

        async Task ValidateAndNavigateVersion27AndAboveAsync(EmergencyAppointmentPatientViewModel item)
        {
            // Checks run in order and the first failing one shows an error dialog and stops
            // navigation.
            if (item.RequiresConfirmation) {
                await DialogService.ShowMessageAsync(Presentation.Forms.Resources.AppResources.Common_HealthSchemeConfirmation_DialogText, "Fejl", "Ok");
                return;
            }

            if (item.IsHealthSchemeTooOld) {
                await DialogService.ShowMessageAsync("Heldbredsskemaet for denne patient er udløbet. Venligst opdater helbredsskemaet på Helbredsskemasiden.", "Fejl", "Ok");
                return;
            }

            // Consent is only required when the consent license is present.
            if (!item.IsConsentSet && AppVersionSettings.HasConsentLicense) {
                await DialogService.ShowMessageAsync("Du mangler at give samtykke for denne patient på profilsiden.", "Fejl", "Ok");
                return;
            }

            await Navigation.PushAsync(new EmergencyAppointmentCreatePage(new EmergencyAppointmentCreateViewModel(item)));
        }

        async Task ValidateAndNavigateAsync(EmergencyAppointmentPatientViewModel item)
        {
            // Older municipality versions navigate without any checks.
            await Navigation.PushAsync(new EmergencyAppointmentCreatePage(new EmergencyAppointmentCreateViewModel(item)));
        }
    }
}
