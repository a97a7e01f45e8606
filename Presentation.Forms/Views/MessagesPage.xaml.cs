/*
 * Shows a patient list that opens a person's messages when tapped, or an access error message in
 * its place when the session does not allow the journal page. The constructor wires the tap
 * handler, and OnAppearing re-applies the visibility choice on every appearance.
 */
using Core.DomainServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;
using Presentation.Forms.ViewModels;

namespace Presentation.Forms.Views
{
    public partial class MessagesPage : MessagesPageBase
    {
        public ITK2UserSession UserSession { get; }

        public MessagesPage()
        {
            InitializeComponent();

            InitializePatientsListView();

            // OnAppearing reads this session, so it must be set here before the page is shown.
            UserSession = Resolver.Resolve<ITK2UserSession>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (UserSession.ShowJournalPage)
            {
                patientListView.IsVisible = true;
                AccessLevelErrorMessage.IsVisible = false;
            }
            else
            {
                patientListView.IsVisible = false;
                AccessLevelErrorMessage.IsVisible = true;
            }

            // Clearing the selection removes the highlight left from the last tap when the user
            // returns.
            patientListView.SelectedItem = null;
        }

        private void InitializePatientsListView()
        {
            patientListView.ItemTapped += OnItemTapped;
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Tapped items that are not PersonViewModel instances are ignored.
            var person = e.Item as PersonViewModel;

            if (person != null)
            {
                Navigation.PushAsync(new MessagesListPage(new MessagesViewModel(person)));
            }
        }
    }
}
