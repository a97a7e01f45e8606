/*
 * Lets the user pick a date and open a summary for a tapped appointment. Chosen dates go to the
 * view model, which is also the binding context, and a tap builds the summary from the view
 * model's appointment need and the tapped item.
 */
using Presentation.Forms.ViewModels;
using Xamarin.Forms;

namespace Presentation.Forms.Views
{
    public partial class AppointmentCreatePage : ContentPage
    {
        private readonly AppointmentCreateViewModel viewModel;
        
        public AppointmentCreatePage(AppointmentCreateViewModel viewModel)
        {
            this.InitializeComponent();
            // The handler reads ViewModel only when a date is picked, so wiring it before the
            // field is set still works.
            InitializeDatePicker();
            this.viewModel = viewModel;
            this.BindingContext = this.ViewModel;
        }

        public AppointmentCreateViewModel ViewModel => viewModel;

        public void InitializeDatePicker()
        {
            datePicker.MinimumDate = System.DateTime.Now;
            datePicker.Format = "dddd, dd/MM/yy";
            datePicker.DateSelected += (object sender, DateChangedEventArgs e) =>
            {
                ViewModel.SelectedDate = e.NewDate;
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clearing the selection keeps no row highlighted when the user returns from the
            // summary page.
            appointmentListView.SelectedItem = null;
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var appointment = e.Item as AppointmentViewModel;
            // Tapped items of any other type are ignored.
            if (appointment != null)
            {
                Navigation.PushAsync(new AppointmentCreateSummaryPage(new AppointmentCreateSummaryViewModel(viewModel.AppointmentNeed, appointment)));
            }
        }
    }
}
