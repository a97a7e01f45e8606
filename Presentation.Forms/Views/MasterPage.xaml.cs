/*
 * Builds the navigation menu for a master page. InitializeMenu creates item view models, each
 * pairing a title, a target page type and an icon, and assigns them to the ListView exposed as
 * MenuListView. Two extra entries depend on IsMunicipalityCompatibleWith27AndAbove as it stands
 * when InitializeMenu runs, so the flag must be set before the menu is built.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Presentation.Forms.ViewModels;
using Presentation.Forms.Resources;

namespace Presentation.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterPage : ContentPage
    {
        /// <summary>
        /// Defaults to false, so a menu built before the flag is set leaves out the profile and
        /// health entries.
        /// </summary>
        private bool _isMunicipalityCompatibleWith27AndAbove;

        public MasterPage()
        {
            InitializeComponent();
        }

        public ListView MenuListView => menuListView;

        public bool IsMunicipalityCompatibleWith27AndAbove
        {
            set
            {
                // Returning on an equal value avoids raising PropertyChanged when nothing changed.
                // The setter never calls InitializeMenu, so the menu only changes when that method
                // runs again.
                if (_isMunicipalityCompatibleWith27AndAbove == value)
                {
                    return;
                }

                _isMunicipalityCompatibleWith27AndAbove = value;

                OnPropertyChanged(nameof(IsMunicipalityCompatibleWith27AndAbove));
            }
            get
            {
                return _isMunicipalityCompatibleWith27AndAbove;
            }
        }

        public void InitializeMenu()
        {
            // List order is menu order, and the two conditional entries land between appointments
            // and messages.
            var items = new List<MasterPageItemViewModel>
            {
                new MasterPageItemViewModel
                {
                    Title = AppResources.FrontPage_FrontPage_PageTitle,
                    TargetType = typeof(FrontPage),
                    IconSource = "tooth.png"
                },
                new MasterPageItemViewModel
                {
                    Title = AppResources.AppointmentsPage_Appointments_PageTitle,
                    TargetType = typeof(AppointmentsPage),
                    IconSource = "appointments.png"
                },
            };

            if(IsMunicipalityCompatibleWith27AndAbove)
            {
                items.Add(new MasterPageItemViewModel
                {
                    Title = "Profil",
                    TargetType = typeof(ProfilePage),
                    IconSource = "profiletab.png"
                });
                items.Add(new MasterPageItemViewModel
                {
                    Title = "Helbredsskema",
                    TargetType = typeof(HealthPage),
                    IconSource = "hearttab.png"
                });
            }

            items.Add(new MasterPageItemViewModel
            {
                Title = AppResources.MessagesPage_Messages_PageTitle,
                TargetType = typeof(MessagesPage),
                IconSource = "messages.png"
            });
            items.Add(new MasterPageItemViewModel
            {
                Title = AppResources.JournalPage_Journal_PageTitle,
                TargetType = typeof(JournalPage),
                IconSource = "journal.png"
            });
            items.Add(new MasterPageItemViewModel
            {
                Title = AppResources.TabbedPage_Contact_PageTitle,
                TargetType = typeof(ContactPage),
                IconSource = "contact.png"
            });


            // This assigns a fresh List, which raises no change notifications, so the menu picks
            // up the items only through this assignment.
            MenuListView.ItemsSource = items;
        }
    }
}
