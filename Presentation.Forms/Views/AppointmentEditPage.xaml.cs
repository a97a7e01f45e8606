/*
 * A Xamarin.Forms page for editing an appointment. It binds to the given view model, limits the
 * date picker to dates from now on, and copies each picked date into the view model. Tapping an
 * appointment in the list opens a summary page built from the current appointment and the tapped
 * one. The list selection is cleared each time the page appears.
 */
using System;
using Xamarin.Forms;
using Core.DomainModels;
using Core.DomainServices;
using Presentation.Forms.ViewModels;

namespace Presentation.Forms.Views
{
    public partial class AppointmentEditPage : ContentPage
    {
        private readonly AppointmentEditViewModel viewModel = null;
        private readonly ITK2Repository repository = null;
        private readonly ITK2UserSession session = null;

        public AppointmentEditPage(AppointmentEditViewModel viewModel)
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the datePicker this method
            // configures.
            InitializeDatePicker();
            session = XLabs.Ioc.Resolver.Resolve<ITK2UserSession>();
            repository = XLabs.Ioc.Resolver.Resolve<ITK2Repository>();
            this.viewModel = viewModel;
            // Goes through the ViewModel property, so it must come after the field is assigned on
            // the line above.
            BindingContext = ViewModel;
        }

        public AppointmentEditViewModel ViewModel
        {
            get => viewModel;
        }

        public void InitializeDatePicker()
        {
            datePicker.MinimumDate = DateTime.Now;
            datePicker.Format = "dddd, dd/MM/yy";
            datePicker.DateSelected += (sender, e) =>
            {
                ViewModel.SelectedDate = e.NewDate;
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            appointmentListView.SelectedItem = null;
        }

        private async void OnItemTapped(object sender, ItemTappedEventArgs e) 
        {
            // Tapped items that are not AppointmentViewModel instances are ignored.
            if(e.Item is AppointmentViewModel selectedAppointmentViewModel)
            {
                await Navigation.PushAsync(
                    new AppointmentEditSummaryPage(new AppointmentEditSummaryViewModel
                        (ViewModel.Appointment, selectedAppointmentViewModel)));
            }
        }
    }
}
