/*
 * Logs a user in after a biometric or device-credential prompt, records the municipality and
 * activation code on success, and logs out on inactivity. LoginAsync runs the prompt (with one
 * extra attempt on Android after a failure), then calls the repository login whether or not the
 * prompt succeeded. The prompt's outcome only sets the session's showJournalAndMessages flag. A
 * successful login renews the user session, sets up the inactivity monitor with this instance as
 * handler, and saves user and app-version settings. The monitor calls back through
 * HandleInactivity, which runs Logout on the UI thread.
 */
using Core.DomainModels;
using Core.DomainServices;
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Presentation.Forms.Components;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Resources;
using Presentation.Forms.Threading;
using Shared.ServiceModel.Settings;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Shared.Extensions;

namespace Presentation.Forms.Business
{
    public class AuthenticationManager : IAuthenticationManager, IInactivityHandler
    {
        #region Constructor

        /// <summary>
        /// Each dependency is passed to ThrowIfParameterIsNull before it is stored.
        /// </summary>
        public AuthenticationManager(
            IInactivityMonitor inactivityMonitor,
            IThreadDispatcher dispatcher,
            ITK2Repository repository,
            ITK2UserSession userSession,
            IUserSettingsStorage userSettingsStorage,
            IDialogService dialogService,
            IAppVersionSettings appVersionSettings)
        {
            inactivityMonitor.ThrowIfParameterIsNull(nameof(inactivityMonitor));
            InactivityMonitor = inactivityMonitor;

            dispatcher.ThrowIfParameterIsNull(nameof(dispatcher));
            Dispatcher = dispatcher;

            repository.ThrowIfParameterIsNull(nameof(repository));
            TK2Repository = repository;

            userSession.ThrowIfParameterIsNull(nameof(userSession));
            TK2UserSession = userSession;

            userSettingsStorage.ThrowIfParameterIsNull(nameof(userSettingsStorage));
            UserSettingsStorage = userSettingsStorage;

            dialogService.ThrowIfParameterIsNull(nameof(dialogService));
            DialogService = dialogService;

            appVersionSettings.ThrowIfParameterIsNull(nameof(appVersionSettings));
            AppVersionSettings = appVersionSettings;
        }

        #endregion Constructor

        #region Properties

        private IInactivityMonitor InactivityMonitor { get; }

        private IThreadDispatcher Dispatcher { get; }

        private ITK2Repository TK2Repository { get; }

        private ITK2UserSession TK2UserSession { get; }

        private IUserSettingsStorage UserSettingsStorage { get; }

        private IDialogService DialogService { get; }

        private IAppVersionSettings AppVersionSettings { get; set; }

        #endregion Properties

        #region IAuthenticationManager

        /// <summary>
        /// A failed or cancelled prompt does not block login: the repository is still called with
        /// showJournalAndMessages false, so the repository alone decides isLoggedIn.
        /// municipalityDto is dereferenced without a check, so it must not be null.
        /// </summary>
        public async Task<bool> LoginAsync(UserDto userDto, MunicipalityDto municipalityDto)
        {
            bool isLoggedIn = false;
            var fingerPrintResult = await FingerPrintAuthenticate();
            if (Device.RuntimePlatform == Device.Android)
            {
                // On Android a Failed result gets a second prompt, and failure or unavailability
                // is shown in a dialog before login goes on.
                fingerPrintResult = await RetryIfAndroidFailedAsync(fingerPrintResult);
            }
            if (fingerPrintResult.Authenticated)
            {
                isLoggedIn = await LogUserIn(userDto, municipalityDto.Tk2BackendVersion, true);
            }
            else
            {
                isLoggedIn = await LogUserIn(userDto, municipalityDto.Tk2BackendVersion, false);
            }

            await SaveSettings(isLoggedIn, userDto.ActivationCode, municipalityDto);

            return isLoggedIn;
        }

        /// <summary>
        /// The app is reset before the inactivity monitor is closed. CloseSession swallows any
        /// exception from closing the monitor.
        /// </summary>
        public void Logout()
        {
            ((App)Application.Current).ResetApp();
            CloseSession();
        }

        /// <summary>
        /// Logout resets Application.Current, so it is dispatched to the UI thread. Any exception
        /// it throws there is discarded.
        /// </summary>
        void IInactivityHandler.HandleInactivity()
        {
            Dispatcher.InvokeOnUIThread(() =>
            {
                try
                {
                    Logout();
                }
                catch
                {
                }
            });
        }
        #endregion IAuthenticationManager

        #region private logic

        /// <summary>
        /// Nothing is saved for a failed login. Mobile app settings are fetched only when the
        /// backend version passes the 2.7 compatibility check; otherwise FillSettings receives
        /// null.
        /// </summary>
        private async Task SaveSettings(bool isLoggedIn, string activationCode, MunicipalityDto municipalityDto)
        {
            if (isLoggedIn)
            {
                UpdateUserSettings(activationCode, municipalityDto);
                MobileAppSettingsDto appSettingsDto = null;
                if (AppVersionSettings.IsMunicipalityCompatibleWith27AndAboveCheck(municipalityDto.Tk2BackendVersion))
                {
                    appSettingsDto = await TK2Repository.GetMobileAppSettingsAsync();
                }

                // Filled on every login, so a backend below 2.7 clears the flags a previous login set.
                AppVersionSettings.FillSettings(appSettingsDto, municipalityDto.Tk2BackendVersion);
            }
        }

        /// <summary>
        /// Storage also records this municipality as the logged-in one.
        /// </summary>
        private void UpdateUserSettings(string activationCode, MunicipalityDto municipalityDto)
        {
            UserSettingsStorage.UpdateUserSettings(new Model.SettingsDto
            {
                ActivationCode = activationCode,
                Municipality = municipalityDto
            });
        }

        /// <summary>
        /// Both branches allow a non-biometric fallback. Android passes a different second dialog
        /// string. The other platforms first query availability, passing true, before
        /// authenticating.
        /// </summary>
        private async Task<FingerprintAuthenticationResult> FingerPrintAuthenticate()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                AuthenticationRequestConfiguration authReqCon = new AuthenticationRequestConfiguration(
                        AppResources.Common_FingerPrintLogin_DialogMessage,
                        AppResources.Common_FingerPrintLoginAndroid_DialogMessage)
                {
                    AllowAlternativeAuthentication = true
                };
                return await CrossFingerprint.Current.AuthenticateAsync(authReqCon);
            }
            else
            {
                AuthenticationRequestConfiguration authReqCon = new AuthenticationRequestConfiguration(
                        AppResources.Common_FingerPrintLogin_DialogMessage,
                        AppResources.Common_FingerPrintLogin_DialogMessage)
                {
                    AllowAlternativeAuthentication = true
                };
                // The availability result is not used; only the authentication result is returned.
                await CrossFingerprint.Current.GetAvailabilityAsync(true);
            return await CrossFingerprint.Current.AuthenticateAsync(authReqCon);
            }
        }

        /// <summary>
        /// The second Android attempt uses a configuration without the alternative-authentication
        /// option. After it, TooManyAttempts or Failed shows the Android prompt text as a message,
        /// and NotAvailable shows the not-available message. The result, possibly from the second
        /// attempt, is returned unchanged.
        /// </summary>
        private async Task<FingerprintAuthenticationResult> RetryIfAndroidFailedAsync(FingerprintAuthenticationResult result)
        {                
            if (result.Status == FingerprintAuthenticationResultStatus.Failed
                && Device.RuntimePlatform == Device.Android)
            {
                AuthenticationRequestConfiguration authReqCon = new AuthenticationRequestConfiguration(
                       AppResources.Common_FingerPrintLoginAndroid_DialogMessage,
                       AppResources.Common_FingerPrintLoginAndroid_DialogMessage);
                result = await CrossFingerprint.Current.AuthenticateAsync(authReqCon);
            }

            if (result.Status == FingerprintAuthenticationResultStatus.TooManyAttempts
                || result.Status == FingerprintAuthenticationResultStatus.Failed)
            {
                await DialogService.ShowMessageAsync(AppResources.Common_FingerPrintLoginAndroid_DialogMessage, null, null);
            }
            if (result.Status == FingerprintAuthenticationResultStatus.NotAvailable)
            {
                await DialogService.ShowMessageAsync(AppResources.Common_FingerPrintNotAvailable_DialogMessage, null, null);
            }

            return result;
        }

        /// <summary>
        /// Only a successful repository login fetches the user id and renews the session.
        /// </summary>
        private async Task<bool> LogUserIn(UserDto userDto, string tk2BackendVersion, bool showJournalAndMessages = false)
        {
            bool isLoggedIn = await TK2Repository.LoginAsync(userDto, tk2BackendVersion);

            if (isLoggedIn)
            {
                string userId = await TK2Repository.GetLoggedInUserId();

                TK2UserSession.RenewUser(userId, showJournalAndMessages);

                // The monitor is initialized on the first successful login only; later logins skip
                // this.
                if (!InactivityMonitor.IsInitialized)
                {
                    InactivityMonitor.Initialize(this);
                }
            }

            return isLoggedIn;
        }

        /// <summary>
        /// Exceptions from closing the monitor are swallowed, so Logout still completes after the
        /// app reset.
        /// </summary>
        private void CloseSession()
        {
            try
            {
                InactivityMonitor.Close();
            }
            catch
            {
            }
        }

        #endregion
    }
}
