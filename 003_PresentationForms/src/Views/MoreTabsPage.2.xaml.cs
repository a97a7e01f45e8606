using Core.DomainServices;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.ViewModels;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;

namespace Presentation.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoreTabsPage : ContentPage
    {
        private List<Tab> qr;
        public MoreTabsPage()
        {
            InitializeComponent();
            Items = new List<Tab>();
            FillJournalPageAndMessagesPage();
            FillContactPage();
            // Assigned after the Fill calls because the plain List gives no notice of later Adds.
            TabListView.ItemsSource = Items;
        }

        public List<Tab> Items
        {
            get { return qr; }
            set
            {
                // Reassigning the same list instance raises no PropertyChanged.
                if (Equals(Items, value)) return;
                qr = value;
                OnPropertyChanged();
            }
        }


        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null) return;
            var tab = e.Item as Tab;
            // Routes by Tab.Index, so hiding journal and messages leaves Kontakt at row 0 while it
            // still opens the contact page through Index 2.
            var index = tab != null ? tab.Index : e.ItemIndex;
            if (index == 0)
                await Navigation.PushAsync(new MessagesPage(), true);

            else if (index == 1)
                await Navigation.PushAsync(new JournalPage(), true);

            else
            {
                // Each tap builds a new view model and page from the resolved handler.
                var exceptionHandler = Resolver.Resolve<IExceptionHandler>();
                var contactViewModel = new ContactViewModel(exceptionHandler);
                // Throws InvalidCastException if the resolved handler is not an ExceptionHandler.
                await Navigation.PushAsync(new ContactPage(contactViewModel, (ExceptionHandler)exceptionHandler), true);
            }
            ((ListView)sender).SelectedItem = null;
        }

        private void FillJournalPageAndMessagesPage()
        {
            var showJournalAndMessages = Resolver.Resolve<ITK2UserSession>().ShowJournalAndMessagesOnlyIOS;
            // Both entries are added together or not at all, which keeps Index 0 and 1 paired.
            if (!showJournalAndMessages) return;
            Items.Add(new Tab { Title = "Beskeder", Image = "messages.png", Index = 0 });
            Items.Add(new Tab { Title = "Journal", Image = "journal.png", Index = 1 });
        }

        private void FillContactPage()
        {
            Items.Add(new Tab { Title = "Kontakt", Image = "contact.png", Index = 2 });
        }
    }

    public class Tab
    {
        public string Title { get; set; }
        /// <summary>
        /// Stable route key matched in Handle_ItemTapped, independent of row position.
        /// </summary>
        public int Index { get; set; }
        public string Image { get; set; }
    }
}
