/*
 * Shows a patient journal's entries in a list bound to the given view model, and opens a details
 * page for whichever entry the user taps.
 */
using Presentation.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Views
{
    public partial class JournalListPage : ContentPage
    {
        readonly PatientJournalViewModel viewModel;

        public JournalListPage(PatientJournalViewModel journal)
        {
            InitializeComponent();
            viewModel = journal;
            BindingContext = ViewModel;
        }

        public PatientJournalViewModel ViewModel { get { return viewModel; } }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Clears the highlight left on the last tapped row whenever the page shows again, such
            // as after returning from a details page.
            journalListView.SelectedItem = null;
        }

        void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var entryViewModel = e.Item as JournalEntryViewModel;
            // Tapped items that are not entry view models are ignored.
            if (entryViewModel != null)
            {
                Navigation.PushAsync(new JournalEntryDetailsPage(entryViewModel));
            }
        }
    }
}
