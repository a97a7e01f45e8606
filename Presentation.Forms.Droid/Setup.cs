/*
 * Builds on the shared container setup by adding Android services. After base.Initialize fills the
 * container, it resolves shared services and registers Android localization, key-value storage and
 * file storage. It then connects an inactivity monitor to an authentication manager and writes the
 * package version into the diagnostics settings. The monitor must exist before the authentication
 * manager, which takes it.
 */
using Android.Content;
using Core.DomainServices;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using Presentation.Forms.Business;
using Presentation.Forms.Components;
using Presentation.Forms.Configuration;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Droid.DependencyServices;
using Presentation.Forms.Droid.Globalization;
using Presentation.Forms.Globalization;
using Presentation.Forms.Serialization;
using Presentation.Forms.Threading;
using Presentation.Forms.Timers;
using Shared.Extensions;
using Shared.Timers.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using IExceptionHandler = Presentation.Forms.DependencyServices.IExceptionHandler;
using Shared.Configuration;

namespace Presentation.Forms.Droid
{
    public class Setup : SetupBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Setup"/> class.
        /// </summary>
        public Setup()
        {
        }

        #endregion

        #region Methods

        public override XLabs.Ioc.IDependencyContainer Initialize(App app)
        {
            var container = base.Initialize(app);

            // These are resolved after base.Initialize, once each, and shared by the objects built
            // below.
            var threadDispatcher = container.GetResolver().Resolve<IThreadDispatcher>();
            var stringSerializer = container.GetResolver().Resolve<IStringSerializer>();
            var exceptionHandler = container.GetResolver().Resolve<IExceptionHandler>();
            var dialogService = container.GetResolver().Resolve<IDialogService>();

            ILocalize localize = new Localize("en");

            container.Register(localize);

            IStorageService storageService = new StorageService(stringSerializer);

            container.Register(storageService);

            IFileStorageService fileStorageService = new FileStorageService();

            container.Register(fileStorageService);

            IPlatformTimer platformTimer = new PlatformTimer();

            var maximumTimeSpan = SharedConfigurationFactory.InactivityMinutesBeforeLogout;

            // This single monitor instance is both registered as IActivityHandler and passed to
            // the authentication manager. Activity reported through the handler therefore reaches
            // the monitor the manager depends on.
            var inactivityMonitor = new InactivityMonitor(exceptionHandler, platformTimer, maximumTimeSpan, true);

            container.Register<IActivityHandler>(inactivityMonitor);

            IAuthenticationManager authenticationManager =
                new AuthenticationManager(inactivityMonitor, threadDispatcher,
                container.GetResolver().Resolve<ITK2Repository>(), container.GetResolver().Resolve<ITK2UserSession>(),
                container.GetResolver().Resolve<IUserSettingsStorage>(), dialogService,
                container.GetResolver().Resolve<IAppVersionSettings>());

            container.Register(authenticationManager);

            var diagnosticsSettings = container.GetResolver().Resolve<IDiagnosticsSettings>();

            // This stamps the Android package's version name onto the resolved diagnostics
            // settings before the container is returned.
            diagnosticsSettings.PackageVersion = GetVersion();

            return container;
        }

        private static string GetVersion()
        {
            var context = global::Xamarin.Forms.Forms.Context;
            // Flags value 0 asks for basic package info, and VersionName is the package's
            // user-visible version string.
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        #endregion
    }
}
