/*
 * Page where the user picks a date no earlier than today and taps an appointment in the list to
 * open a summary page. Date changes are pushed into the view model's SelectedDate, and a tap
 * passes the view model's patient and the tapped appointment on to the summary.
 */
using System;
using Xamarin.Forms;
using XLabs.Ioc;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.ViewModels;

namespace Presentation.Forms.Views
{
    public partial class EmergencyAppointmentCreatePage : ContentPage
    {
        private readonly EmergencyAppointmentCreateViewModel viewModel;
        public EmergencyAppointmentCreateViewModel ViewModel { get { return viewModel; } }
        public IDialogService DialogService { get; }

        public EmergencyAppointmentCreatePage(EmergencyAppointmentCreateViewModel viewModel)
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates datePicker. The handler reads
            // ViewModel only when a date is picked, so assigning viewModel afterwards is fine.
            InitializeDatePicker();
            this.viewModel = viewModel;
            BindingContext = ViewModel;
            DialogService = Resolver.Resolve<IDialogService>();
        }

        public void InitializeDatePicker()
        {
            datePicker.MinimumDate = DateTime.Now;
            datePicker.Format = "dddd, dd/MM/yy";
            datePicker.DateSelected += (sender, e) => { ViewModel.SelectedDate = e.NewDate; };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clears the list's selection when the page reappears, such as after returning from
            // the summary page.
            appointmentListView.SelectedItem = null;
        }

        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Tapped items that are not AppointmentViewModel instances are ignored.
            var appointment = e.Item as AppointmentViewModel;
            if (appointment != null)
            {
                await Navigation.PushAsync(new EmergencyAppointmentCreateSummaryPage(new EmergencyAppointmentCreateSummaryViewModel(viewModel.EmergencyAppointmentPatientViewModel, appointment)));
            }
        }
    }
}
