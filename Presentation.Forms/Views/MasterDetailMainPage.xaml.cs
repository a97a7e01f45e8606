/*
 * Builds the app's main screen as a side menu with a content area, with the navigation bar hidden.
 * The master page's menu is set up after a version-compatibility flag resolved from the container
 * is applied. Picking a menu item swaps the content area for a new navigation page. Contact,
 * profile and health pages get a view model and exception handler; other targets are created by
 * type.
 */
using Presentation.Forms.Business;
using Xamarin.Forms;
using Presentation.Forms.ViewModels;
using Presentation.Forms.DependencyServices;
using XLabs.Ioc;

namespace Presentation.Forms.Views
{
    public partial class MasterDetailMainPage : MasterDetailPage
    {
        public MasterDetailMainPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            // Must follow InitializeComponent, because the generated masterPage field is only
            // assigned there.
            InitializeMasterPage();

            IAppVersionSettings appVersionSettings = Resolver.Resolve<IAppVersionSettings>();
            // Assigned before InitializeMenu runs, so the menu is built with this flag already
            // set.
            masterPage.IsMunicipalityCompatibleWith27AndAbove = appVersionSettings.IsMunicipalityCompatibleWith27AndAbove;
            masterPage.InitializeMenu();
        }

        private void InitializeMasterPage()
        {
            masterPage.MenuListView.ItemSelected += OnMenuItemSelected;
        }

        private void OnMenuItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var selectedPageItem = e.SelectedItem as MasterPageItemViewModel;
            // Clearing the selection below raises ItemSelected again with a null item, and this
            // check skips it.
            if (selectedPageItem != null)
            {
                NavigationPage navigationPage = null;
                if (selectedPageItem.TargetType == typeof(ContactPage))
                {
                    IExceptionHandler exceptionHandler = Resolver.Resolve<IExceptionHandler>();
                    navigationPage = new NavigationPage(new ContactPage(new ContactViewModel(exceptionHandler), (ExceptionHandler)exceptionHandler));
                }
                else if (selectedPageItem.TargetType == typeof(ProfilePage))
                {
                    IExceptionHandler exceptionHandler = Resolver.Resolve<IExceptionHandler>();
                    navigationPage = new NavigationPage(new ProfilePage(new ProfileViewModel(exceptionHandler), exceptionHandler));
                }
                else if (selectedPageItem.TargetType == typeof(HealthPage))
                {
                    IExceptionHandler exceptionHandler = Resolver.Resolve<IExceptionHandler>();
                    navigationPage = new NavigationPage(new HealthPage(new HealthViewModel(exceptionHandler), exceptionHandler));
                }
                else
                {
                    // Any other target type needs a public parameterless constructor, or
                    // CreateInstance throws.
                    navigationPage = new NavigationPage((Page)System.Activator.CreateInstance(selectedPageItem.TargetType));
                }
              
                Color backgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
                // Rebuilding from R, G and B drops the resource colour's alpha, so the bar is
                // always opaque.
                navigationPage.BarBackgroundColor = Color.FromRgb(backgroundColor.R, backgroundColor.G, backgroundColor.B);
                Detail = navigationPage;
                // Clearing lets the same item be picked again later.
                masterPage.MenuListView.SelectedItem = null;
                IsPresented = false;
            }
        }
    }
}
