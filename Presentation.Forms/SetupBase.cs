/*
 * Builds the dependency container for an App and returns it for the app to resolve its services
 * from. Some services are registered as ready-made instances and others as factory lambdas, which
 * run only when the service is resolved. That deferral lets a lambda depend on services registered
 * further down or outside this method. Subclasses may override Initialize to change what is
 * registered.
 */
using Core.DomainServices;
using Infrastructure.DataAccess;
using Presentation.Forms.ApiClients;
using Presentation.Forms.Business;
using Presentation.Forms.Configuration;
using Presentation.Forms.DataFormatters;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Serialization;
using Presentation.Forms.Threading;
using Shared.Configuration;
using XLabs.Ioc;

namespace Presentation.Forms
{
    public abstract class SetupBase : IContainerInitializer
    {
        public virtual IDependencyContainer Initialize(App app)
        {
            // Dependency injection/IoC is derived from XLabs Forms: http://components.xamarin.com/gettingstarted/xlabs
            // But implemented slightly different so that IDependencyContainer is better exposed at SetupBase level

            var container = new SimpleContainer();

            // One settings instance is created and reused: it is registered here and handed to
            // both the logging handler and the exception handler.
            var diagnosticsSettings = CreateDiagnosticsSettings();
            container.Register<IDiagnosticsSettings>(diagnosticsSettings);
            
            container.Register<IDialogService>(r => new DialogService(app));
            // Resolving right away runs the factory with the app, so the exception handler below
            // gets a dialog service.
            var dialogService = container.GetResolver().Resolve<IDialogService>();

            container.Register<ITranslationService>(new TranslationService());
            container.Register<ILoggingHandler>(r => new LoggingHandler(diagnosticsSettings));

            // Resolves ILoggingHandler at setup time, so its registration above must come first.
            var globalExceptionHandler = new ExceptionHandler(container.GetResolver().Resolve<ILoggingHandler>(), dialogService, diagnosticsSettings);
            // The same handler object is registered under both exception interfaces, so either
            // lookup returns one shared instance.
            container.Register<IExceptionHandler>(globalExceptionHandler);
            container.Register<IGlobalExceptionHandler>(globalExceptionHandler);

            container.Register<IStringSerializer>(r => new JsonStringSerializer());
            container.Register<IThreadDispatcher>(r => new ThreadDispatcher());

            // Both clients are resolved only when the repository is requested, so the settings API
            // client registered further down is already in place by then.
            container.Register<ISettingsRepository>(r => new SettingsRepository(container.GetResolver().Resolve<ISettingsApiClient>(), container.GetResolver().Resolve<Presentation.Forms.DependencyServices.IFileStorageService>()));
            container.Register<ITK2Repository>(r => new TK2Repository(container.GetResolver().Resolve<ITK2ApiClient>()));
            // The lambda captures this one session, so every resolve returns it, and every
            // TK2ApiClient shares its cookie container.
            var tk2UserSession = new TK2UserSession {CookieContainer = new System.Net.CookieContainer()};
            container.Register<ITK2UserSession>(r => tk2UserSession);

            container.Register<IDateTimeFormatter>(r => new DanishDateTimeFormatter());

            container.Register<IUserSettingsStorage>(r => new UserSettingsStorage(container.GetResolver().Resolve<IStorageService>()));
            container.RegisterSingle<IAppVersionSettings, AppVersionSettings>();

            // The API settings are built once and shared by every SettingsApiClient the factory
            // creates.
            var apiSettings = SharedConfigurationFactory.CreateApiSettings();
            container.Register<ISettingsApiClient>(r => new SettingsApiClient(apiSettings));
            container.Register<ITK2ApiClient>(r => new TK2ApiClient(container.GetResolver().Resolve<ITK2UserSession>()));

            return container;
        }

        private static IDiagnosticsSettings CreateDiagnosticsSettings()
        {
            // Exception messages are shown to the user and not logged to the server. The
            // configuration name comes from the shared factory's conditional-compilation check.
            return new DiagnosticsSettings
            {
                ShowExceptionErrorMessage = true,
                LogExceptionsToServer = false,
                ConfigurationName = SharedConfigurationFactory.ConfigurationNameBasedOnConditionalCompiling()
            };
        }
    }
}
