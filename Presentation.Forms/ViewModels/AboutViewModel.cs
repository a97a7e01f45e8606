/*
 * Shows the app version, configuration name and API version strings for an about screen. The
 * constructor resolves its services through the XLabs Resolver. It fills AppVersion and
 * ConfigurationName at once from the diagnostics settings. The two API versions come from
 * asynchronous repository calls and are filled only when OnLoadAsync runs. Each setter raises a
 * change notification only when the new string differs by ordinal comparison, so bound views
 * refresh just on real changes.
 */
using System;
using System.Threading.Tasks;
using Presentation.Forms.Configuration;
using Presentation.Forms.DependencyServices;
using XLabs.Ioc;

namespace Presentation.Forms.ViewModels
{
    public class AboutViewModel : ViewModelBase
    {
        public AboutViewModel(IExceptionHandler exceptionHandler) : base(exceptionHandler)
        {
            // DiagnosticsSettings must be resolved before the next two lines, which read from it.
            DiagnosticsSettings = Resolver.Resolve<IDiagnosticsSettings>();
            AppVersion = DiagnosticsSettings.PackageVersion;
            ConfigurationName = DiagnosticsSettings.ConfigurationName;
            SettingsRepository = Resolver.Resolve<Core.DomainServices.ISettingsRepository>();
            Repository = Resolver.Resolve<Core.DomainServices.ITK2Repository>();
        }

        public string AppVersion
        {
            get => appVersion;
            private set
            {
                // Ordinal comparison matches exact character codes, so "1.0" and "1.0 " count as
                // different and both notify, while setting the same string twice raises nothing
                // the second time.
                if (string.Equals(appVersion, value, StringComparison.Ordinal))
                    return;

                appVersion = value;
                RaisePropertyChanged(nameof(AppVersion));
            }
        }

        public string WebApiVersion
        {
            get => webApiVersion;
            private set
            {
                if (string.Equals(webApiVersion, value, StringComparison.Ordinal))
                    return;

                webApiVersion = value;
                RaisePropertyChanged(nameof(WebApiVersion));
            }
        }

        public string SettingsApiVersion
        {
            get => settingsApiVersion;
            private set
            {
                if (string.Equals(settingsApiVersion, value, StringComparison.Ordinal))
                    return;

                settingsApiVersion = value;
                RaisePropertyChanged(nameof(SettingsApiVersion));
            }
        }

        public string ConfigurationName
        {
            get => configurationName;
            private set
            {
                if (string.Equals(configurationName, value, StringComparison.Ordinal))
                    return;

                configurationName = value;
                RaisePropertyChanged(nameof(ConfigurationName));
            }
        }

        private string appVersion;
        private string webApiVersion;
        private string configurationName;
        private string settingsApiVersion;

        private IDiagnosticsSettings DiagnosticsSettings { get; }

        /// <summary>
        /// Gets the settings repository.
        /// </summary>
        /// <value>The settings repository.</value>
        private Core.DomainServices.ISettingsRepository SettingsRepository { get; }

        private Core.DomainServices.ITK2Repository Repository { get; }

        protected override async Task OnLoadAsync()
        {
            // Base loading finishes first. ConfigureAwait(true) resumes on the captured context,
            // so the property-changed events raised afterwards fire there.
            await base.OnLoadAsync().ConfigureAwait(true);

            await FillVersionsAsync().ConfigureAwait(true);
        }

        /// <summary>
        /// Fills the versions.
        /// </summary>
        /// <returns>Task.</returns>
        private async Task FillVersionsAsync()
        {
            // Leading and trailing slashes and double quotes are stripped, so "/2.1/" becomes 2.1.
            // The settings version is awaited before the web API version is requested, so if this
            // call throws, WebApiVersion is never set.
            SettingsApiVersion = (await SettingsRepository.SettingsApiVersionAsync().ConfigureAwait(true)).Trim('/', '\"');

            WebApiVersion = await Repository.GetApiVersionAsync().ConfigureAwait(true);
        }
    }
}
