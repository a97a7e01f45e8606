/*
 * Backs the registration page. On load it fetches the municipality list and starts a blank
 * UserDto. Choosing a municipality points the shared TK2UserSession at that municipality's server
 * and recolours the app through Application.Current.Resources. ValidateAndNavigateCommand checks
 * each field in turn and then logs in. A successful login replaces Application.Current.MainPage,
 * which leaves this page. A QR scan can fill the activation code in place of typing it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.DomainModels;
using Core.DomainServices;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Presentation.Forms.Business;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Resources;
using Presentation.Forms.Views;
using Shared.ServiceModel.Settings;
using XLabs.Ioc;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Net.Mobile.Forms;

namespace Presentation.Forms.ViewModels
{
    public class RegisterViewModel : ViewModelBase
    {
        #region Constructors

        /// <summary>
        /// Services come from the XLabs Resolver container, so each one must be registered before
        /// this page is built. Each command wraps an async method in an async lambda, so Execute
        /// returns at the first await. Methods that need error handling wrap themselves in the
        /// exception handler.
        /// </summary>
        public RegisterViewModel(IExceptionHandler exceptionHandler) : base(exceptionHandler)
        {
            SettingsRepository = Resolver.Resolve<ISettingsRepository>();
            TK2Repository = Resolver.Resolve<ITK2Repository>();
            TK2UserSession = Resolver.Resolve<ITK2UserSession>();
            UserSettingsStorage = Resolver.Resolve<IUserSettingsStorage>();
            DialogService = Resolver.Resolve<IDialogService>();
            AuthenticationManager = Resolver.Resolve<IAuthenticationManager>();

            RefreshCommand = new Command(async () => await RefreshAsync());
            MunicipalityInfoCommand = new Command(async () => await MunicipalityInfoAsync());
            CprNoInfoCommand = new Command(async () => await CprNrInfoAsync());
            PasswordInfoCommand = new Command(async () => await PasswordInfoAsync());
            ActivationCodeInfoCommand = new Command(async () => await ActivationInfoAsync());
            // The terms dialog needs no state, so it is shown inline.
            TermsCommand = new Command(async () => await DialogService.ShowMessageAsync(AppResources.Common_Terms_DialogText, AppResources.Common_Terms_DialogTitle, AppResources.Common_Confirm_ButtonText));
            ValidateAndNavigateCommand = new Command(async () => await ValidateAndNavigateAsync());
            QRScanCommand = new Command(async () => await QRScanAsync());
        }

        #endregion

        #region Commands

        public Command RefreshCommand { get; }

        public Command MunicipalityInfoCommand { get; }

        public Command CprNoInfoCommand { get; }

        public Command PasswordInfoCommand { get; }

        public Command ActivationCodeInfoCommand { get; }

        public Command TermsCommand { get; }

        public Command ValidateAndNavigateCommand { get; }

        public Command QRScanCommand { get; }

        #endregion

        #region Properties

        public IEnumerable<MunicipalityDto> Municipalities
        {
            get => municipalities;
            private set
            {
                // Uses Equals(object, object), which for most collections compares references. A
                // new list with the same items therefore still counts as a change.
                if (Equals(Municipalities, value))
                    return;

                Set(ref municipalities, value);
                RaisePropertyChanged();
            }
        }

        public MunicipalityDto SelectedMunicipality
        {
            get => selectedMunicipality;
            set
            {
                if (Equals(selectedMunicipality, value))
                {
                    return;
                }

                // The returned task is not awaited, so the setter returns before the branding and
                // logo lookup finish; a failure in them goes to the exception handler.
                if (Set(ref selectedMunicipality, value))
                {
                    ExceptionHandler.WrapWithExceptionHandlingAsync(() => FillMunicipalitySettingsAsync(value));
                }

                RaisePropertyChanged();
            }
        }

        public UserDto UserDto
        {
            get => userDto;
            set
            {
                if (Equals(userDto, value))
                {
                    return;
                }

                Set(ref userDto, value);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Stands for the user having accepted the terms; ValidateAndNavigateAsync will not log in
        /// while it is false.
        /// </summary>
        public bool IsApproved
        {
            get => isApproved;
            set
            {
                if (isApproved == value)
                {
                    return;
                }

                Set(ref isApproved, value);
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Fields

        private IEnumerable<MunicipalityDto> municipalities;

        private MunicipalityDto selectedMunicipality;

        private UserDto userDto;

        private bool isApproved;

        #endregion

        #region Services

        private ISettingsRepository SettingsRepository { get; }

        private ITK2Repository TK2Repository { get; }

        private ITK2UserSession TK2UserSession { get; }

        private IUserSettingsStorage UserSettingsStorage { get; }

        private IDialogService DialogService { get; }

        private IAuthenticationManager AuthenticationManager { get; }

        #endregion

        #region Methods

        /// <summary>
        /// The base class's LoadAsync calls this inside its own loading scope. The user settings
        /// must be filled before the debug values are set.
        /// </summary>
        protected override async Task OnLoadAsync()
        {
            await base.OnLoadAsync();
            await FillUserSettingsAsync();
            await SetDebugValuesAsync();
        }

        /// <summary>
        /// Replaces UserDto with a new empty instance on every call, including refresh, so any CPR
        /// number, password or activation code already typed is lost.
        /// </summary>
        private async Task FillUserSettingsAsync()
        {
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                using (LoadingManager.CreateLoadingScope())
                {
                    Municipalities = await SettingsRepository.GetMunicipalitySettingsAsync();
                    CreateEmptyUserDto();
                }
            });
        }

        /// <summary>
        /// A null municipality does nothing. Clearing the selection therefore keeps the previous
        /// base address and colours.
        /// </summary>
        private async Task FillMunicipalitySettingsAsync(MunicipalityDto municipalityDto)
        {
            if(municipalityDto != null)
            {
                TK2UserSession.MunicipalityBaseAddress = municipalityDto.Url;
                // Color.FromHex reads the municipality's hex colour strings. The new values reach
                // every view that binds to these resource keys.
                Application.Current.Resources["BackgroundColor"] = Color.FromHex(municipalityDto.BrandColor);
                Application.Current.Resources["ButtonBackgroundColor"] = Color.FromHex(municipalityDto.ButtonColor);
                await SettingsRepository.GetTempFilePathForFileAsync(SelectedMunicipality.Logo);
            }
        }

        private async Task SetDebugValuesAsync()
        {
        }

        /// <summary>
        /// The checks run in a fixed order, and only the first failure is reported. For example,
        /// with a municipality chosen and a CPR of "   ", IsNullOrWhiteSpace treats the blanks as
        /// empty, so the user-field error is shown and login is never attempted. UserDto must
        /// already be set, which OnLoadAsync does.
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
                errorMessage = string.Format(AppResources.Common_RequiredError_FormatString, AppResources.Common_ActivationCode_Placeholder);
            }
            else if (!IsApproved)
            {
                errorMessage = AppResources.RegisterPage_ApproveTerms_ErrorMessage;
            }
            else if (!await RegisterAndLoginAsync())
            {
                errorMessage = AppResources.Common_UsernamePassword_ErrorMessage;
            }
            
            // On success errorMessage stays null and no dialog appears; RegisterAndLoginAsync has
            // already replaced the main page.
            if (errorMessage != null)
            {
                await DialogService.ShowMessageAsync(errorMessage, AppResources.Common_ErrorTitle_ErrorMessage, AppResources.Common_Confirm_ButtonText);
            }
        }

        private async Task MunicipalityInfoAsync()
        {
            await DialogService.ShowMessageAsync(AppResources.Common_MunicipalityInfo_DialogText, AppResources.Common_Info_DialogTitle, AppResources.Common_Confirm_ButtonText);
        }

        private async Task CprNrInfoAsync()
        {
            await DialogService.ShowMessageAsync(AppResources.Common_CprNoInfo_DialogText, AppResources.Common_Info_DialogTitle, AppResources.Common_Confirm_ButtonText);
        }

        /// <summary>
        /// A municipality must be chosen first because the register link comes from it.
        /// ShowPromptAsync returns true when the user picks the register-URL button.
        /// </summary>
        private async Task PasswordInfoAsync()
        {
            if (SelectedMunicipality == null)
            {
                await DialogService.ShowMessageAsync(AppResources.Common_SelectMunicipalityError_DialogMessage, AppResources.Common_Info_DialogTitle, AppResources.Common_Confirm_ButtonText);
                return;
            }

            if (await DialogService.ShowPromptAsync(AppResources.Common_PasswordInfo_DialogText, AppResources.Common_Info_DialogTitle, AppResources.Common_RegisterUrl_ButtonText))
            {
                OpenMunicipalityWebsite();
            }
        }

        /// <summary>
        /// Works the same way as PasswordInfoAsync, but with the activation-code text.
        /// </summary>
        private async Task ActivationInfoAsync()
        {
            if (SelectedMunicipality == null)
            {
                await DialogService.ShowMessageAsync(AppResources.Common_SelectMunicipalityError_DialogMessage, AppResources.Common_Info_DialogTitle, AppResources.Common_Confirm_ButtonText);
                return;
            }

            if (await DialogService.ShowPromptAsync(AppResources.Common_ActivationCodeInfo_DialogText, AppResources.Common_Info_DialogTitle, AppResources.Common_RegisterUrl_ButtonText))
            {
                OpenMunicipalityWebsite();
            }
        }

        /// <summary>
        /// Any failure, such as a null or malformed RegisterUrl making the Uri constructor throw,
        /// is swallowed, so the user sees no reaction.
        /// </summary>
        private void OpenMunicipalityWebsite()
        {
            try
            {
                Device.OpenUri(new Uri(SelectedMunicipality.RegisterUrl));
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// The lambda writes isLoggedIn. If the exception handler catches an error partway through,
        /// the value stays false and the caller reports a login failure.
        /// </summary>
        private async Task<bool> RegisterAndLoginAsync()
        {
            bool isLoggedIn = false;

            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                using (LoadingManager.CreateLoadingScope())
                {
                    if (SelectedMunicipality != null)
                    {
                        isLoggedIn = await AuthenticationManager.LoginAsync(UserDto, SelectedMunicipality);
                        if (isLoggedIn)
                        {
                            // On iOS only, the municipality's journal and messages flag is copied
                            // to the session before the main page is built.
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                TK2UserSession.ShowJournalAndMessagesOnlyIOS = SelectedMunicipality.ShowJournalAndMessages;
                            }
                            CreatePlatformMain(); // If logged in navigate to the selected municipality
                        }
                    }
                }
            });
            return isLoggedIn;
        }

        private void CreateEmptyUserDto()
        {
            UserDto = new UserDto();
        }

        /// <summary>
        /// iOS gets a tabbed shell and other platforms a master-detail shell. Assigning MainPage
        /// drops the registration page and its navigation stack.
        /// </summary>
        private void CreatePlatformMain()
        {
            if (Device.OS == TargetPlatform.iOS)
                Application.Current.MainPage = new TabbedMainPage();
            else
                Application.Current.MainPage = new MasterDetailMainPage();
        }

        /// <summary>
        /// The loading scope covers only the permission check and pushing the scanner page. It ends
        /// when PushAsync completes, not when a code is scanned.
        /// </summary>
        private async Task QRScanAsync()
        {
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                using (LoadingManager.CreateLoadingScope())
                {
                    await CameraOnAndroidAsync();
                    var scanPage = new ZXingScannerPage();
                    scanPage.OnScanResult += (result) =>
                    {
                        // Stop scanning
                        scanPage.IsScanning = false;
                        // Navigation and binding updates are marshalled onto the main thread
                        // before they touch the UI.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            // pop the page and show the result
                            Application.Current.MainPage.Navigation.PopAsync();
                            // Changing a property of the existing UserDto does not go through the
                            // UserDto setter, so the explicit notification makes bindings read the
                            // new code.
                            UserDto.ActivationCode = result.Text;
                            RaisePropertyChanged("UserDto");
                        });
                    };
                    await Application.Current.MainPage.Navigation.PushAsync(scanPage);                    
                }                
            });
        }

        /// <summary>
        /// Runs only on Android. Permission is requested only when the status is Denied. A result
        /// dictionary without a Camera entry shows an error dialog, and the scan continues whatever
        /// the outcome.
        /// </summary>
        private async Task CameraOnAndroidAsync()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                try {
                    var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    if (status == PermissionStatus.Denied)
                    {
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                        status = results[Permission.Camera];
                    }
                }
                catch (System.Collections.Generic.KeyNotFoundException)
                {
                    await DialogService.ShowMessageAsync(AppResources.RegisterPage_CameraPermission_ErrorMessage, AppResources.Common_ErrorTitle_ErrorMessage);
                }
            }          
        }

        /// <summary>
        /// Reloads municipalities and also resets the form through FillUserSettingsAsync.
        /// </summary>
        private async Task RefreshAsync()
        {
            await FillUserSettingsAsync();
        }

        #endregion
    }
}
