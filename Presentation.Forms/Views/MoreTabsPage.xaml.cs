/*
 * Builds the list of entries shown on a "more" page and opens the matching page when an entry is
 * tapped. The constructor fills Items from a session flag plus a fixed contact entry, then binds
 * the list to TabListView. The tap handler picks a page from each entry's Index rather than its
 * row position. Because of that, the contact entry still opens ContactPage when the first two
 * entries are hidden.
 */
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
        private List<Tab> items;
		public MoreTabsPage ()
		{
			InitializeComponent ();
            Items = new List<Tab>();
            FillJournalPageAndMessagesPage();
            FillContactPage();
            TabListView.ItemsSource = Items; // Add ItemSource programmaticly.
        }

        public List<Tab> Items
        {
            get { return items; }
            set
            {
                // Assigning the same list instance again raises no property-changed notification.
                if (Equals(Items, value)) return;
                items = value;
                OnPropertyChanged();
            }
        }

        async void Handle_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (e.Item == null) return;
            var tab = e.Item as Tab;
            // Row position is used only if the tapped item is not a Tab. For example, with both
            // session entries hidden, the contact row sits at position 0, which would map to
            // MessagesPage.
            var index = tab != null ? tab.Index : e.ItemIndex;
            if (index == 0) // Messages: 0.
                await Navigation.PushAsync(new MessagesPage(), true);

            else if (index == 1) // Journal: 1.
                await Navigation.PushAsync(new JournalPage(), true);

            else  // Contact: 2.
            {
                // Every index other than 0 and 1 lands here and opens the contact page.
                var exceptionHandler = Resolver.Resolve<IExceptionHandler>();
                var contactViewModel = new ContactViewModel(exceptionHandler);
                await Navigation.PushAsync(new ContactPage(contactViewModel, (ExceptionHandler)exceptionHandler), true);
            }
            ((ListView)sender).SelectedItem = null; // Clear the selection.
        }

        private void FillJournalPageAndMessagesPage() // First Option of the Cell.
        {
            // This runs before FillContactPage, so these two entries appear above Kontakt.
            var showJournalAndMessages = Resolver.Resolve<ITK2UserSession>().ShowJournalAndMessagesOnlyIOS;
            if (!showJournalAndMessages) return;
            Items.Add(new Tab { Title = "Beskeder", Image = "messages.png", Index = 0 });
            Items.Add(new Tab { Title = "Journal", Image = "journal.png", Index = 1 });
        }

        private void FillContactPage() // Second Option of the Cell.       
        {
            Items.Add(new Tab { Title = "Kontakt", Image = "contact.png", Index = 2 });
        }
    }

    public class Tab
    {
        public string Title { get; set; }   // "string Title" is the name that appear on the Cell just like Beskeder, Journal, Contact.
        public int Index { get; set; }      // "int Index"  It's for the index numbers like 0, 1, 2.
        public string Image { get; set; }
    }
}
