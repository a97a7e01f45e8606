/*
 * Hosts the Xamarin.Forms application. The constructor stores a container initializer, and
 * Initialize must then be called to build the dependency container, point the XLabs Resolver at
 * it, apply the device locale, resolve the activity handler and show the login page. The sleep and
 * resume hooks forward to that activity handler, so they rely on Initialize having run first.
 * ResetApp replaces the current page with a new login page.
 */
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Presentation.Forms.Components;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Globalization;
using Presentation.Forms.ViewModels;
using Presentation.Forms.Views;
using Shared.Extensions;
using Xamarin.Forms;
using XLabs.Ioc;
using Resolver = XLabs.Ioc.Resolver;

namespace Presentation.Forms
{
    public partial class App : Application
    {
        private IDependencyContainer _container;
        private IActivityHandler _activityHandler;

        public App(IContainerInitializer containerInitializer)
        {
            // Rejects a null initializer here, before Initialize could fail later on it.
            containerInitializer.ThrowIfParameterIsNull("containerInitializer");
            ContainerInitializer = containerInitializer;
            InitializeComponent();
        }

        public IDependencyContainer Container
        {
            get => _container;
            private set
            {
                // Assigning the same container again raises no property-changed notification.
                if (Equals(_container, value))
                {
                    return;
                }

                _container = value;
                OnPropertyChanged();
            }
        }

        private IContainerInitializer ContainerInitializer { get; }

        private IActivityHandler ActivityHandler
        {
            get => _activityHandler;
            set
            {
                if (Equals(_activityHandler, value))
                {
                    return;
                }

                _activityHandler = value;
                OnPropertyChanged();
            }
        }

        public void ResetApp()
        {
            SetMainPage();
        }

        public void Initialize()
        {
            // The initializer is handed this App, so the container it builds can refer back to the
            // application.
            Container = ContainerInitializer.Initialize(this);

            // The order is essential
            Resolver.ResetResolver();
            Resolver.SetResolver(Container.GetResolver());

            // Default configures
            SetLocale();

            // OnSleep and OnResume dereference this handler, so it must be resolved before those
            // hooks fire.
            ActivityHandler = Resolver.Resolve<IActivityHandler>();
            
            // MainPage has to be at last
            SetMainPage();
        }

        protected override void OnStart()
        {
            // Registers App Center's Analytics and Crashes services using a single string that
            // holds one key per platform.
            AppCenter.Start("ios={Your iOS App secret here};" +
                  "uwp={Your UWP App secret here};" +
                  "android={Your Android App secret here};",
                  typeof(Analytics), typeof(Crashes));
        }

        protected override void OnSleep()
        {
            ActivityHandler.AppIsDeactivated();
        }

        protected override void OnResume()
        {
            ActivityHandler.AppIsReactivated();
            ActivityHandler.LogoutIfInactive();
        }

        private NavigationPage CreateLoginPage()
        {
            // The view model and the page share the same exception handler instance.
            var exceptionHandler = Resolver.Resolve<IExceptionHandler>();
            return new NavigationPage(new LoginPage(new LoginViewModel(exceptionHandler), exceptionHandler))
            {
                // The key must exist in the application resources and hold a Color, or the lookup
                // or the cast throws.
                BarBackgroundColor = (Color)Current.Resources["RegisterBarBackgroundColor"],
            };
        }

        private void SetMainPage()
        {
            MainPage = CreateLoginPage();
        }

        private void SetLocale()
        {
            // Only iOS and Android get an explicit locale; other platforms keep their default
            // culture.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                var localize = Resolver.Resolve<ILocalize>();
                var culture = localize.GetCurrentCultureInfo();
                localize.SetLocale(culture);
                // Setting the culture here makes the generated string resources resolve in the
                // same culture as the device.
                Presentation.Forms.Resources.AppResources.Culture = culture;
            }
        }
    }
}
