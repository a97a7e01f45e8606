/*
 * Code-behind for a Xamarin.Forms appointments page. It resolves its services from the XLabs
 * resolver, shows either the appointment list or an access-level message depending on the user
 * session, and opens the details page for a tapped appointment. Each time the page appears it asks
 * the repository whether emergency appointments are enabled and stores the answer in a private
 * property. The create handler later reads that stored flag to choose between a single appointment
 * flow and an action sheet offering an extra appointment.
 */
using System;
using Core.DomainServices;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Resources;
using Presentation.Forms.ViewModels;
using Xamarin.Forms;
using XLabs.Ioc;

namespace Presentation.Forms.Views
{
    public partial class AppointmentsPage : AppointmentsPageBase
    {
        public AppointmentsPage()
        {
            InitializeComponent();
            // The services are resolved once per page instance and held in getter-only properties,
            // so they cannot be replaced afterwards.
            ExceptionHandler = Resolver.Resolve<IExceptionHandler>();
            DialogService = Resolver.Resolve<IDialogService>();
            Repository = Resolver.Resolve<ITK2Repository>();
            UserSession = Resolver.Resolve<ITK2UserSession>();
            InitializeAppointmentsListView();
        }

        /// <summary>
        /// Yields null when BindingContext is not an AppointmentsViewModel, so the InitializeData
        /// call in OnAppearing needs the context set before the page appears.
        /// </summary>
        public AppointmentsViewModel AppointmentsViewModel => BindingContext as AppointmentsViewModel;

        private bool _IsEmergencyAppointmentsEnabledForMunicipality;
        private bool IsEmergencyAppointmentsEnabledForMunicipality
        {
            get => _IsEmergencyAppointmentsEnabledForMunicipality;
            set
            {
                // Change notification is raised only when the value actually changes.
                if (_IsEmergencyAppointmentsEnabledForMunicipality != value)
                {
                    _IsEmergencyAppointmentsEnabledForMunicipality = value;
                    OnPropertyChanged(nameof(IsEmergencyAppointmentsEnabledForMunicipality));
                }
            }
        }

        private IExceptionHandler ExceptionHandler { get; }
        private IDialogService DialogService { get; }
        private ITK2Repository Repository { get; }
        private ITK2UserSession UserSession { get; }

        /// <summary>
        /// The list-or-message choice and the emergency flag run inside the exception wrapper,
        /// while InitializeData runs after it, outside that wrapper.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                if (UserSession.ShowAppointmentPage)
                {
                    appointmentsListView.IsVisible = true;
                    AccessLevelErrorMessage.IsVisible = false;
                }
                else
                {
                    appointmentsListView.IsVisible = false;
                    AccessLevelErrorMessage.IsVisible = true;
                }

                // The stored value is what OnCreateClicked reads, so the create flow reflects the
                // setting as of the last appearance.
                IsEmergencyAppointmentsEnabledForMunicipality = 
                    await Repository.GetAppointments_ShowEmergencyAppointments();

                // Clearing the selection removes the highlight left by a tap made before
                // navigating away.
                appointmentsListView.SelectedItem = null;
            });

            AppointmentsViewModel.InitializeData();
        }

        void InitializeAppointmentsListView()
        {
            // Subscribed once in the constructor, so each tap reaches OnItemTapped a single time.
            appointmentsListView.ItemTapped += OnItemTapped;
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Tapped items of any other type are ignored.
            if (e.Item is AppointmentViewModel appointment)
            {
                Navigation.PushAsync(new AppointmentDetailsPage(appointment));
            }
        }
        
        async void OnCreateClicked(object sender, EventArgs e)
        {
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                if (UserSession.ShowAppointmentPage)
                {
                    // Uses the flag last loaded in OnAppearing, not a fresh repository query.
                    if (IsEmergencyAppointmentsEnabledForMunicipality)
                    {
                        string[] buttons =
                        {
                            AppResources.AppointmentsPage_Appointment_DialogButton,
                            AppResources.AppointmentsPage_ExtraAppointment_DialogButton
                        };

                        string buttonClicked = await DialogService.ShowActionSheetAsync(
                            title: AppResources.AppointmentsPage_AppointmentType_DialogTitle,
                            cancel: AppResources.DialogService_PromptDialog_DefaultNegativeText,
                            destruction: null,
                            buttons: buttons);

                        // The result is matched against the same resource texts used for the
                        // buttons; a cancel, or any text matching neither, falls through with no
                        // navigation.
                        if (buttonClicked == AppResources.AppointmentsPage_Appointment_DialogButton)
                        {
                            // Both branches push a page built with a new view model, so no state
                            // carries over between create attempts.
                            Navigation.PushAsync(new AppointmentNeedsPage(new AppointmentNeedsListViewModel()));
                        }
                        else if (buttonClicked == AppResources.AppointmentsPage_ExtraAppointment_DialogButton)
                        {
                            Navigation.PushAsync(new EmergencyAppointmentPatientsPage(new EmergencyAppointmentPatientsViewModel()));
                        }
                    }
                    else
                    {
                        Navigation.PushAsync(new AppointmentNeedsPage(new AppointmentNeedsListViewModel()));
                    }
                }
                else
                {
                    // Users without page access get an info message here instead of a create flow.
                    await DialogService.ShowMessageAsync(
                    message: AppResources.Common_AccessLevel_MessageText,
                    title: AppResources.Common_Info_DialogTitle);
                }
            });

        }
    }
}
