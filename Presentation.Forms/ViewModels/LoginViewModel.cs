/*
 * Drives the login screen. On load it shows a default logo, fetches the municipality list and
 * creates an empty UserDto. If stored user settings exist, it preselects the stored municipality
 * and restores that municipality's activation code. Choosing a municipality points the shared
 * session at that municipality's URL, loads its stored activation code, replaces the app-wide
 * color resources and swaps in its logo. The validate command checks the fields in a fixed order
 * and then tries to log in; a successful login replaces MainPage with a platform-specific shell
 * and sends an analytics event.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.DomainModels;
using Core.DomainServices;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Newtonsoft.Json;
using Presentation.Forms.Business;
using Presentation.Forms.Business.Model;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Resources;
using Presentation.Forms.Views;
using Shared.ServiceModel.Settings;
using XLabs.Ioc;
using Xamarin.Forms;

namespace Presentation.Forms.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        /// <summary>
        /// Shown until a municipality is chosen, and again whenever a municipality's logo resolves
        /// to an empty or whitespace path.
        /// </summary>
        private static readonly string DefaultLogo = "logogreen.png";

        private IEnumerable<MunicipalityDto> municipalities;
        private MunicipalityDto selectedMunicipality;
        private UserDto userDto;
        private string logoImageSource;

        public LoginViewModel(IExceptionHandler exceptionHandler) : base(exceptionHandler)
        {
            // The dependencies are pulled from the XLabs resolver rather than passed in, so they
            // must be registered before this view model is constructed.
            SettingsRepository = Resolver.Resolve<ISettingsRepository>();
            TK2Repository = Resolver.Resolve<ITK2Repository>();
            TK2UserSession = Resolver.Resolve<ITK2UserSession>();
            UserSettingsStorage = Resolver.Resolve<IUserSettingsStorage>();
            DialogService = Resolver.Resolve<IDialogService>();
            AuthenticationManager = Resolver.Resolve<IAuthenticationManager>();

            // Each command runs its async method from an async lambda, so the command returns
            // without waiting for the work to finish.
            RefreshCommand = new Command(async () => { await RefreshAsync(); });
            ValidateAndNavigateCommand = new Command(async () => { await ValidateAndNavigateAsync(); });
            RegisterCommand = new Command(async () => { await RegisterAsync(); });
            // Forgot-password only shows an informational dialog; it starts no reset flow.
            ForgotPasswordCommand = new Command(async () =>
            {
                await DialogService.ShowMessageAsync(AppResources.LoginPage_ForgotPassword_DialogMessage,
                    AppResources.Loginpage_ForgotPassword_ButtonText, AppResources.Common_Confirm_ButtonText);
            });
        }

        public Command RefreshCommand { get; }
        public Command ValidateAndNavigateCommand { get; }
        public Command RegisterCommand { get; }
        public Command ForgotPasswordCommand { get; }

        public IEnumerable<MunicipalityDto> Municipalities
        {
            get { return municipalities; }
            private set
            {
                if (Equals(Municipalities, value)) return;

                Set(ref municipalities, value);

                RaisePropertyChanged(nameof(Municipalities));
            }
        }
        
        public MunicipalityDto SelectedMunicipality
        {
            get { return selectedMunicipality; }
            set
            {
                if (Equals(selectedMunicipality, value)) return;

                // The municipality settings are filled only when Set reports a change and the new
                // value is non-null, so clearing the selection keeps the previous colors, logo and
                // session address.
                if (Set(ref selectedMunicipality, value))
                {                                        
                    if (value != null)
                    {
                        // This async void call is not awaited, so the setter returns before the
                        // logo lookup completes.
                        FillMunicipalitySettings(value);
                    }
                }

                RaisePropertyChanged(nameof(SelectedMunicipality));
            }
        }

        public UserDto UserDto
        {
            get { return userDto; }
            private set
            {
                if (Equals(UserDto, value)) return;

                Set(ref userDto, value);

                RaisePropertyChanged(nameof(UserDto));
            }
        }

        public string LogoImageSource
        {
            get { return logoImageSource; }
            private set
            {
                if (string.Equals(logoImageSource, value)) return;

                Set(ref logoImageSource, value);

                RaisePropertyChanged(nameof(LogoImageSource));
            }
        }

        private ISettingsRepository SettingsRepository { get; }
        private ITK2Repository TK2Repository { get; }
        private ITK2UserSession TK2UserSession { get; }
        private IUserSettingsStorage UserSettingsStorage { get; }
        private IDialogService DialogService { get; }
        private IAuthenticationManager AuthenticationManager { get; }

        protected override async Task OnLoadAsync()
        {
            await base.OnLoadAsync();

            // Set before the slow fetch so the screen has a logo while municipalities load.
            LogoImageSource = DefaultLogo;

            await FillUserSettingsAsync();
        }

        private async Task FillUserSettingsAsync()
        {
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                using (LoadingManager.CreateLoadingScope())
                {
                    Municipalities = await SettingsRepository.GetMunicipalitySettingsAsync();

                    // The DTO must exist before SelectedMunicipality is assigned below, because
                    // selecting a municipality writes its activation code into UserDto.
                    CreateUserDto();

                    if (UserSettingsStorage.HasValidUserSettings())
                    {
                        var loggedInMunicipalityCode = UserSettingsStorage.GetLoggedInMunicipalityCode();
                        var settings = UserSettingsStorage.GetUserSettings(loggedInMunicipalityCode);

                        // If no municipality has the stored code, the selection becomes null and
                        // nothing is filled. If two municipalities share the code, SingleOrDefault
                        // throws into the exception wrapper.
                        SelectedMunicipality = Municipalities.SingleOrDefault(x => x.MunicipalityCode == settings.Municipality.MunicipalityCode);
                        
                        UserDto.ActivationCode = UserSettingsStorage.GetUserSettings(loggedInMunicipalityCode).ActivationCode;
                    }
                }
            });
        }

        private async void FillMunicipalitySettings(MunicipalityDto municipalityDto)
        {
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                // Stores the chosen municipality's address on the shared session object that other
                // services resolve.
                TK2UserSession.MunicipalityBaseAddress = municipalityDto.Url;
                UserDto.ActivationCode = UserSettingsStorage.GetUserSettings(municipalityDto.MunicipalityCode).ActivationCode;

                // Overwriting these application resource keys recolors any view bound to them
                // dynamically, so the whole app takes on the municipality's branding.
                Application.Current.Resources["BackgroundColor"] = Color.FromHex(municipalityDto.BrandColor);
                Application.Current.Resources["ButtonBackgroundColor"] = Color.FromHex(municipalityDto.ButtonColor);

                await FillMunicipalityLogo();
            });
        }

        private async Task FillMunicipalityLogo()
        {
            // Reads SelectedMunicipality rather than the argument; both are the same object,
            // because this runs only from the selection setter after Set.
            var logoPath = await SettingsRepository.GetTempFilePathForFileAsync(SelectedMunicipality.Logo);

            if (string.IsNullOrWhiteSpace(logoPath))
            {
                LogoImageSource = DefaultLogo;
            }
            else
            {
                LogoImageSource = logoPath;
            }
        }

        private void SetDebugValues()
        {
        }

        /// <summary>
        /// The checks stop at the first failure: municipality, CPR number, password, activation
        /// code, and only then the server login. At most one error dialog is shown.
        /// </summary>
        private async Task ValidateAndNavigateAsync()
        {
            string errorMessage = null;

            if (SelectedMunicipality == null)
            {
                errorMessage = string.Format(AppResources.Common_RequiredError_FormatString, AppResources.Common_Municipality_Placeholder);
            }
            else if (string.IsNullOrWhiteSpace(UserDto.CprNumber))
            {
                errorMessage = string.Format(AppResources.Common_RequiredError_FormatString, AppResources.Common_User_Placeholder);
            }
            else if (string.IsNullOrWhiteSpace(UserDto.Password))
            {
                errorMessage = string.Format(AppResources.Common_RequiredError_FormatString, AppResources.Common_Password_Placeholder);
            }
            else if (string.IsNullOrWhiteSpace(UserDto.ActivationCode))
            {
                // Unlike the other checks, this one shows a fixed message rather than the
                // required-field format string.
                errorMessage = AppResources.Common_ActivationCode_DialogMessage;
            }
            else if (!await LoginAsync())
            {
                errorMessage = AppResources.Common_UsernamePassword_ErrorMessage;
            }

            // A null message means every check passed and login succeeded; by then MainPage has
            // already been replaced.
            if (errorMessage != null)
            {
                await DialogService.ShowMessageAsync(errorMessage, AppResources.Common_ErrorTitle_ErrorMessage, AppResources.Common_Confirm_ButtonText);
            }
        }

        private async Task RegisterAsync()
        {
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                using (LoadingManager.CreateLoadingScope())
                {
                    // The register view model gets the same exception handler, and the page is
                    // pushed without animation.
                    var registerPage = new RegisterPage(new RegisterViewModel(ExceptionHandler), ExceptionHandler);

                    await Application.Current.MainPage.Navigation.PushAsync(registerPage, false);
                }
            });
        }

        private async Task<bool> LoginAsync()
        {
            // The lambda captures and sets this local; it stays false if the wrapped work throws
            // before the login result is assigned.
            var isLoggedIn = false;

            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                using (LoadingManager.CreateLoadingScope())
                {
                    if (SelectedMunicipality != null)
                    {
                        isLoggedIn = await AuthenticationManager.LoginAsync(UserDto, SelectedMunicipality);

                        if (isLoggedIn)
                        {
                            // The journal/messages flag is copied to the session only on iOS.
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                TK2UserSession.ShowJournalAndMessagesOnlyIOS = SelectedMunicipality.ShowJournalAndMessages;
                            }
                            
                            // Replacing MainPage drops the login page and its navigation stack, so
                            // the user cannot navigate back to login.
                            CreatePlatformMain();

                            await ReportAnalytics();
                        }
                    }
                }
            });

            return isLoggedIn;
        }

        private async Task ReportAnalytics()
        {
            // If the install id is unavailable, the null-conditional yields a null DeviceId value
            // instead of throwing.
            var deviceId = (await AppCenter.GetInstallIdAsync())?.ToString();

            // The LoggedIn value is the UTC time formatted with the current culture's default
            // ToString.
            Microsoft.AppCenter.Analytics.Analytics.TrackEvent("MunicipalityAnalytics", new Dictionary<string, string>
            {
                { "DeviceId", deviceId },
                { "Municipality", SelectedMunicipality.Name },
                { "LoggedIn", System.DateTime.UtcNow.ToString() }
            });
        }

        private void CreateUserDto()
        {
            // A new object replaces any credentials already typed in, so each load or refresh
            // starts with empty fields.
            UserDto = new UserDto();
            UserDto.CprNumber = UserDto.CprNumber;
            UserDto.Password = UserDto.Password;
            UserDto.ActivationCode = string.Empty;
        }

        private void CreatePlatformMain()
        {
            // iOS gets the tabbed shell; every other platform gets the master-detail shell.
            if (Device.OS == TargetPlatform.iOS)
            {
                Application.Current.MainPage = new TabbedMainPage();
            }
            else
            {
                Application.Current.MainPage = new MasterDetailMainPage();
            }
        }

        private async Task RefreshAsync()
        {
            // Refresh reruns the full load, which refetches municipalities and resets the entered
            // credentials.
            await FillUserSettingsAsync();
        }
    }
}
