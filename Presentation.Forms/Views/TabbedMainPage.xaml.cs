/*
 * Builds the app's main tabbed page, adding tabs the first time it appears. The front-page and
 * appointments tabs always come first. Further tabs depend on the app-version settings and the
 * user session. The three services are resolved from the XLabs IoC resolver in the constructor, so
 * they must be registered before the page is created. Every tab wraps its page in a NavigationPage
 * styled from application resources.
 */
using Core.DomainServices;
using Presentation.Forms.Business;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Resources;
using Presentation.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Views
{
    public partial class TabbedMainPage
    {
        public TabbedMainPage()
        {
            InitializeComponent();

            // Hides this page's own navigation bar; each tab instead gets its own bar from
            // CreateTabPage.
            NavigationPage.SetHasNavigationBar(this, false);
            TK2UserSession = XLabs.Ioc.Resolver.Resolve<ITK2UserSession>();
            AppVersionSettings = XLabs.Ioc.Resolver.Resolve<IAppVersionSettings>();
            ExceptionHandler = XLabs.Ioc.Resolver.Resolve<IExceptionHandler>();
        }

        private ITK2UserSession TK2UserSession { get; }
        private IAppVersionSettings AppVersionSettings { get; }
        private IExceptionHandler ExceptionHandler { get; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The cast throws if the resource key is missing or its value is not a Color.
            BarTextColor = (Color)Application.Current.Resources["BackgroundColor"];
            // The tabs are added once; a later appearance keeps them.
            if (Children.Count > 0)
            {
                return;
            }

            Children.Add(CreateTabPage(new FrontPage(), AppResources.TabbedPage_FrontPage_PageTitle, "tooth.png"));
            Children.Add(CreateTabPage(new AppointmentsPage(), AppResources.TabbedPage_Appointments_PageTitle, "appointments.png"));

            AddMunicipalityCompatiblePages();
        }

        private void AddMunicipalityCompatiblePages()
        {
            // On this branch the tabs are optional Profile and Health, then More. The return keeps
            // the Messages, Journal and Contact tabs off. On the other branch those are added
            // instead.
            if (AppVersionSettings.IsMunicipalityCompatibleWith27AndAbove)
            {
                if (TK2UserSession.ShowJournalAndMessagesOnlyIOS)
                {
                    Children.Add(CreateTabPage(new ProfilePage(new ProfileViewModel(ExceptionHandler), ExceptionHandler), "Profil", "profiletab.png"));
                    Children.Add(CreateTabPage(new HealthPage(new HealthViewModel(ExceptionHandler), ExceptionHandler), "Heldbredsskema", "heart.png"));
                }
                Children.Add(CreateTabPage(new MoreTabsPage(), "More", "more.png"));
                return;
            }

            FillJournalPageAndMessagesPage();
            FillContactPage();
        }

        /// <summary>
        /// Messages and Journal are added together or not at all, in that order.
        /// </summary>
        private void FillJournalPageAndMessagesPage()
        {
            if (TK2UserSession.ShowJournalAndMessagesOnlyIOS)
            {
                Children.Add(CreateTabPage(new MessagesPage(), AppResources.TabbedPage_Messages_PageTitle, "messages.png"));
                Children.Add(CreateTabPage(new JournalPage(), AppResources.TabbedPage_Journal_PageTitle, "journal.png"));
            }
        }

        private void FillContactPage()
        {
            // The handler is cast to the concrete DependencyServices.ExceptionHandler type, so any
            // other registered implementation would throw InvalidCastException here.
            var contactPage = new ContactPage(new ContactViewModel(ExceptionHandler), (DependencyServices.ExceptionHandler)ExceptionHandler);
            Children.Add(CreateTabPage(contactPage, AppResources.TabbedPage_Contact_PageTitle, "contact.png"));
        }

        /// <summary>
        /// The returned NavigationPage supplies the tab's title and icon. Its bar colours come from
        /// the application's resource dictionary.
        /// </summary>
        private NavigationPage CreateTabPage(Page page, string title, string icon)
        {
            return new NavigationPage(page)
            {
                Title = title,
                BarTextColor = (Color)Application.Current.Resources["NavigationBarTextColor"],
                BarBackgroundColor = (Color)Application.Current.Resources["BackgroundColor"],
                IconImageSource = icon
            };
        }
    }
}
