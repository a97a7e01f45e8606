/*
 * Shows a patient list whose tap opens a journal page for that person, and on every appearance
 * shows either the list or an access error message, depending on the resolved user session.
 */
using Core.DomainServices;
using Presentation.Forms.ViewModels;
using XLabs.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalPage : JournalPageBase
    {
       
        public JournalPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, since patientListView exists only after the XAML is
            // loaded.
            InitializePatientsListView();
            UserSession = Resolver.Resolve<ITK2UserSession>();
        }
      
        private ITK2UserSession UserSession { get; }
     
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
            // Clears the highlighted row so no selection remains after returning from a pushed
            // journal page.
            patientListView.SelectedItem = null;

        }

        private void InitializePatientsListView()
        {
            patientListView.ItemTapped += OnItemTapped;
        }

        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Tapped items of any other type are ignored.
            if (e.Item is PersonViewModel person)
            {
                Navigation.PushAsync(new JournalListPage(new PatientJournalViewModel(person)));
            }
        }
    }
}
