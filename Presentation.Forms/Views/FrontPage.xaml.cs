/*
 * Shows a reminders list and turns a tapped reminder into a confirmation dialog, followed by
 * navigation to the matching page. The constructor wires the list's ItemTapped event and resolves
 * services through the XLabs Resolver. OnItemTapped first asks
 * IsMessagesJournalProfileAndHealthSchemeAllowed whether the reminder type may be opened, then
 * branches by platform. On iOS it switches tabs of the main TabbedPage; on Android it pushes onto
 * this page's navigation stack, or replaces the MasterDetailMainPage detail through
 * FillDetailsPage. Each time the page appears, it reloads the view model data and rebuilds a
 * single logout toolbar button.
 */
using Core.DomainModels;
using Core.DomainServices;
using Presentation.Forms.Business;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XLabs.Ioc;
using Presentation.Forms.Configuration;
using Presentation.Forms.Resources;

namespace Presentation.Forms.Views
{
    public partial class FrontPage : FrontPageBase
    {
        /// <summary>
        /// Builds the page, hooks the tap handler, then resolves the services that the handlers and
        /// permission checks read later.
        /// </summary>
        public FrontPage()
        {
            // InitializeComponent loads the XAML and creates remindersListView, so it must run
            // before InitializeRemindersListView, which would otherwise subscribe on a null field.
            InitializeComponent();
            InitializeRemindersListView();
            // The handlers read these services only when the user acts, so resolving them after
            // the event is subscribed still leaves them set before any tap can arrive.
            AuthenticationManager = Resolver.Resolve<IAuthenticationManager>();
            UserSession = Resolver.Resolve<ITK2UserSession>();
            AppVersionSettings = Resolver.Resolve<IAppVersionSettings>();
            Repository = Resolver.Resolve<ITK2Repository>();
            ExceptionHandler = Resolver.Resolve<IExceptionHandler>();
        }

        private IAuthenticationManager AuthenticationManager { get; }

        private ITK2UserSession userSession;
        /// <summary>
        /// Backs the session flags that decide which reminder types may be opened.
        /// </summary>
        private ITK2UserSession UserSession {
            get { return userSession; }
            set {
                // Skips the change notification when the same session instance is assigned again,
                // so bindings are not refreshed for nothing.
                if (Equals(userSession, value)) return;
                userSession = value;
                // OnPropertyChanged takes the caller's name here, so the notification is raised
                // for UserSession.
                OnPropertyChanged();
            }
        }

        private IAppVersionSettings AppVersionSettings { get; }
        private ITK2Repository Repository { get; }
        private IExceptionHandler ExceptionHandler { get; }
        private IDiagnosticsSettings DiagnosticsSettings { get; }

        /// <summary>
        /// Runs on every appearance, including when the user returns from a page pushed by a
        /// reminder tap, so the reminders are reloaded each time.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            ViewModel.InitializeData();
            RefreshToolbarItems();
        }

        private void RefreshToolbarItems()
        {
            // Clearing first keeps exactly one logout button even after many appearances; without
            // it, each return to the page would add another.
            ToolbarItems.Clear();
            // The item has an empty text and shows only the logout.png icon.
            ToolbarItems.Add(new ToolbarItem(string.Empty, "logout.png", async () =>
            {
                // DisplayAlert with two buttons yields true only when the confirm button is
                // chosen, so Logout runs only after explicit confirmation.
                if (await DisplayAlert(AppResources.Common_Logout_DialogTitle, AppResources.Common_Logout_DialogMessage,
                    AppResources.Common_Confirm_ButtonText, AppResources.Common_Cancel_ButtonText))
                {
                    AuthenticationManager.Logout();
                }

            }));
        }

        /// <summary>
        /// Subscribes once, from the constructor, so each tap raises OnItemTapped a single time.
        /// </summary>
        private void InitializeRemindersListView()
        {
            remindersListView.ItemTapped += OnItemTapped;
        }

        /// <summary>
        /// Async void because it is an event handler; the work runs inside
        /// WrapWithExceptionHandlingAsync, so errors from dialogs, repository calls or navigation
        /// go to the exception handler rather than escaping the event.
        /// </summary>
        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                // Items that are not ReminderViewModel are ignored. After the branches finish, the
                // tapped row is deselected whatever the item was, as long as nothing earlier in
                // the lambda threw, so the row does not stay highlighted.
                if (e.Item is ReminderViewModel item)
                {
                    // The permission check shows its own explanation dialog when it refuses, so
                    // nothing further happens here on false.
                    if (await IsMessagesJournalProfileAndHealthSchemeAllowed(item.ReminderType))
                    {
                        // Only the iOS and Android cases exist, so on any other platform a
                        // permitted tap just clears the selection.
                        switch (Device.OS)
                        {
                            case TargetPlatform.iOS:
                                // On iOS each destination is reached by selecting a fixed tab
                                // index of the main TabbedPage; the indices 1 to 4 assume that tab
                                // order.
                                var tabbedPage = Application.Current.MainPage as TabbedPage;
                                switch (item.ReminderType)
                                {
                                    case ReminderType.Message:
                                    case ReminderType.MessageReplay:
                                        // The reminder text is the dialog body; the action text is
                                        // the accept button, and the default positive text serves
                                        // as the dismiss button.
                                        if (await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message,  AppResources.Common_ReminderReadMessages_DialogMessage, AppResources.DialogService_PromptDialog_DefaultPositiveText))
                                        {
                                            // The tab's stack is popped to root before pushing, so
                                            // repeated taps do not pile up pages on that tab.
                                            tabbedPage.CurrentPage = tabbedPage.Children[4]; //MoreTabsPage
                                            await tabbedPage.CurrentPage.Navigation.PopToRootAsync();
                                            await tabbedPage.CurrentPage.Navigation.PushAsync(new MoreTabsPage());
                                        }
                                        break;
                                    case ReminderType.Appointment:
                                        if (await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message,  AppResources.Common_ReminderBookAppointment_DialogMessage, AppResources.DialogService_PromptDialog_DefaultPositiveText))
                                        {
                                            tabbedPage.CurrentPage = tabbedPage.Children[1]; //CitizenTabsPage
                                            // A stack of exactly two means one page already sits
                                            // on the root; in that case the tab is only selected
                                            // and its current page kept. Any other count resets
                                            // the tab and pushes a fresh appointment needs page.
                                            if (tabbedPage.CurrentPage.Navigation.NavigationStack.Count() != 2)
                                            {
                                                await tabbedPage.CurrentPage.Navigation.PopToRootAsync();
                                                await tabbedPage.CurrentPage.Navigation.PushAsync(
                                                    new AppointmentNeedsPage(
                                                        new AppointmentNeedsListViewModel()));
                                            }
                                        }
                                        break;
                                    case ReminderType.Journal:
                                        if (await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message,  AppResources.Common_ReminderSeeJournal_DialogMessage, AppResources.DialogService_PromptDialog_DefaultPositiveText))
                                        {
                                            tabbedPage.CurrentPage = tabbedPage.Children[4]; //MoreTabsPage
                                            await tabbedPage.CurrentPage.Navigation.PopToRootAsync();
                                            await tabbedPage.CurrentPage.Navigation.PushAsync(new MoreTabsPage());
                                        }
                                        break;
                                    case ReminderType.HealthScheme:
                                        // The body is the reminder message with a fixed literal
                                        // question appended, and a literal button label is used
                                        // instead of a resource string.
                                        if (await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message + ". Vil du rette dit helbredsskema?", "Se Helbredsskema", AppResources.DialogService_PromptDialog_DefaultPositiveText))
                                        {
                                            tabbedPage.CurrentPage = tabbedPage.Children[3]; //HealthPage
                                            await tabbedPage.CurrentPage.Navigation.PopToRootAsync();
                                            // The view models get the shared exception handler,
                                            // and the pages receive it as well.
                                            var healthViewModel = new HealthViewModel(ExceptionHandler);
                                            await tabbedPage.CurrentPage.Navigation.PushAsync(new HealthPage(healthViewModel, ExceptionHandler));
                                        }
                                        break;
                                    case ReminderType.Profile:
                                        // Profile and ProfileConsent open the same profile tab and
                                        // page; they differ only in the dialog text.
                                        if (await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message + AppResources.Common_UpdateProfile_DialogMessage, "Se Profil", AppResources.DialogService_PromptDialog_DefaultPositiveText))
                                        {
                                            tabbedPage.CurrentPage = tabbedPage.Children[2]; //ProfileTabs
                                            await tabbedPage.CurrentPage.Navigation.PopToRootAsync();
                                            var profileViewModel = new ProfileViewModel(ExceptionHandler);
                                            await tabbedPage.CurrentPage.Navigation.PushAsync(new ProfilePage(profileViewModel, ExceptionHandler));
                                        }
                                        break;
                                    case ReminderType.ProfileConsent:
                                        if (await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message + ". Vil du rette samtykke på din profil?", "Se Profil", AppResources.DialogService_PromptDialog_DefaultPositiveText))
                                        {
                                            tabbedPage.CurrentPage = tabbedPage.Children[2]; //ProfileTabs
                                            await tabbedPage.CurrentPage.Navigation.PopToRootAsync();
                                            var profileViewModel = new ProfileViewModel(ExceptionHandler);
                                            await tabbedPage.CurrentPage.Navigation.PushAsync(new ProfilePage(profileViewModel, ExceptionHandler));
                                        }
                                        break;
                                    case ReminderType.Default:
                                        // Default and any unlisted type show the message with a
                                        // single button and never navigate.
                                        await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message,  AppResources.DialogService_PromptDialog_DefaultPositiveText);
                                        break;
                                    default:
                                        await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message,  AppResources.DialogService_PromptDialog_DefaultPositiveText);
                                        break;
                                }

                                break;
                            case TargetPlatform.Android:
                                // The Android branches use MasterDetailMainPage only for
                                // appointments; the rest push onto this page's own Navigation.
                                var masterPageAndroid = Application.Current.MainPage as MasterDetailMainPage;
                                switch (item.ReminderType)
                                {
                                    case ReminderType.Message:
                                    case ReminderType.MessageReplay:
                                        if (await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message,  AppResources.Common_ReminderReadMessages_DialogMessage, AppResources.DialogService_PromptDialog_DefaultPositiveText))
                                        {
                                            // Message and journal pages need the person behind the
                                            // reminder, so it is loaded from the repository before
                                            // the page is built.
                                            var patient = await GetPatientAsync(item);
                                            await Navigation.PushAsync(new MessagesListPage(new MessagesViewModel(patient)));
                                        }
                                        break;
                                    case ReminderType.Appointment:
                                        if (await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message,  AppResources.Common_ReminderBookAppointment_DialogMessage, AppResources.DialogService_PromptDialog_DefaultPositiveText))
                                        {
                                            // Unlike the other Android cases, this replaces the
                                            // whole detail area instead of pushing, so the front
                                            // page leaves the detail rather than staying beneath.
                                            FillDetailsPage(masterPageAndroid,
                                                new AppointmentNeedsPage(new AppointmentNeedsListViewModel()));
                                        }
                                        break;
                                    case ReminderType.Journal:
                                        if (await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message,  AppResources.Common_ReminderSeeJournal_DialogMessage, AppResources.DialogService_PromptDialog_DefaultPositiveText))
                                        {
                                            // The patient is awaited first and then wrapped in the
                                            // journal view model, so the page is pushed only after
                                            // the repository call returns.
                                            var patientJournalViewModel = new PatientJournalViewModel(await GetPatientAsync(item));
                                            await Navigation.PushAsync(new JournalListPage(patientJournalViewModel));
                                        }
                                        break;
                                    case ReminderType.HealthScheme:
                                        if (await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message + ". Vil du rette dit helbredsskema?", "Se Helbredsskema", AppResources.DialogService_PromptDialog_DefaultPositiveText))
                                        {
                                            var healthViewModel = new HealthViewModel(ExceptionHandler);
                                            await Navigation.PushAsync(new HealthPage(healthViewModel, ExceptionHandler));
                                        }
                                        break;
                                    case ReminderType.Profile:
                                        if (await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message + ". Vil du opdatere din profil?", "Profil",  AppResources.DialogService_PromptDialog_DefaultPositiveText))
                                        {
                                            var profileViewModel = new ProfileViewModel(ExceptionHandler);
                                            await Navigation.PushAsync(new ProfilePage(profileViewModel, ExceptionHandler));
                                        }
                                        break;
                                    case ReminderType.ProfileConsent:
                                        if (await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message + ". Vil du rette samtykke på din profil?", "Profil", AppResources.DialogService_PromptDialog_DefaultPositiveText))
                                        {
                                            var profileViewModel = new ProfileViewModel(ExceptionHandler);
                                            await Navigation.PushAsync(new ProfilePage(profileViewModel, ExceptionHandler));
                                        }
                                        break;
                                    case ReminderType.Default:
                                        await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message,  AppResources.DialogService_PromptDialog_DefaultPositiveText);
                                        break;
                                    default:
                                        await DisplayAlert(AppResources.Common_Reminder_DialogTitle, item.Message,  AppResources.DialogService_PromptDialog_DefaultPositiveText);
                                        break;
                                }
                                break;
                        }
                    }
                }
                ((ListView)sender).SelectedItem = null;
            });
        }

        /// <summary>
        /// Applies three gates in order and returns false at the first one that blocks, after
        /// showing its dialog. Appointment and Default reminders are never blocked and reach the
        /// final true. Example: a Profile reminder on Android with an incompatible municipality
        /// stops at the second gate with the profile and health scheme text. With a compatible
        /// municipality but ShowJournalAndMessages false, it stops at the last gate instead.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> IsMessagesJournalProfileAndHealthSchemeAllowed(ReminderType reminderType)
        {
            // First gate: on iOS, unless ShowJournalAndMessagesOnlyIOS is set, six types are
            // refused with the same info text, even though three of them concern profile or health
            // scheme.
            if (!UserSession.ShowJournalAndMessagesOnlyIOS && Device.RuntimePlatform == "iOS")
                switch (reminderType) {
                    case ReminderType.Journal:
                        await DisplayAlert(AppResources.Common_Info_DialogTitle,  AppResources.Common_MessagesAndJounalDisablediOS_LabelText,  AppResources.DialogService_PromptDialog_DefaultPositiveText);
                        return false;
                    case ReminderType.Message:
                        await DisplayAlert(AppResources.Common_Info_DialogTitle,  AppResources.Common_MessagesAndJounalDisablediOS_LabelText,  AppResources.DialogService_PromptDialog_DefaultPositiveText);
                        return false;
                    case ReminderType.MessageReplay:
                        await DisplayAlert(AppResources.Common_Info_DialogTitle,  AppResources.Common_MessagesAndJounalDisablediOS_LabelText,  AppResources.DialogService_PromptDialog_DefaultPositiveText);
                        return false;
                    case ReminderType.ProfileConsent:
                        await DisplayAlert(AppResources.Common_Info_DialogTitle,  AppResources.Common_MessagesAndJounalDisablediOS_LabelText,  AppResources.DialogService_PromptDialog_DefaultPositiveText);
                        return false;
                    case ReminderType.HealthScheme:
                        await DisplayAlert(AppResources.Common_Info_DialogTitle,  AppResources.Common_MessagesAndJounalDisablediOS_LabelText,  AppResources.DialogService_PromptDialog_DefaultPositiveText);
                        return false;
                    case ReminderType.Profile:
                        await DisplayAlert(AppResources.Common_Info_DialogTitle,  AppResources.Common_MessagesAndJounalDisablediOS_LabelText,  AppResources.DialogService_PromptDialog_DefaultPositiveText);
                        return false;
                }

            // Second gate: when the municipality flag is false, the profile and health scheme
            // types are refused whatever the session allows.
            if (!AppVersionSettings.IsMunicipalityCompatibleWith27AndAbove) {
                switch (reminderType) {
                    case ReminderType.HealthScheme:
                        await DisplayAlert(AppResources.Common_Info_DialogTitle,  AppResources.Common_ProfileAndHealthSchemeDisabled_LabelText,  AppResources.DialogService_PromptDialog_DefaultPositiveText);
                        return false;
                    case ReminderType.Profile:
                        await DisplayAlert(AppResources.Common_Info_DialogTitle,  AppResources.Common_ProfileAndHealthSchemeDisabled_LabelText,  AppResources.DialogService_PromptDialog_DefaultPositiveText);
                        return false;
                    case ReminderType.ProfileConsent:
                        await DisplayAlert(AppResources.Common_Info_DialogTitle,  AppResources.Common_ProfileAndHealthSchemeDisabled_LabelText,  AppResources.DialogService_PromptDialog_DefaultPositiveText);
                        return false;
                }
            }
            // When this session flag is set, every type that got past the first two gates is
            // allowed.
            if (UserSession.ShowJournalAndMessages)
                return true;

            // Third gate: the same six types are refused under the fingerprint-missing title, with
            // the text picked by AvailablePageMessage.
            switch (reminderType) {
                case ReminderType.Journal:
                    await DisplayAlert(AppResources.Common_FingerprintMissing_DialogTitle, AvailablePageMessage(), AppResources.DialogService_PromptDialog_DefaultPositiveText);
                    return false;
                case ReminderType.Message:
                    await DisplayAlert(AppResources.Common_FingerprintMissing_DialogTitle, AvailablePageMessage(), AppResources.DialogService_PromptDialog_DefaultPositiveText);
                    return false;
                case ReminderType.MessageReplay:
                    await DisplayAlert(AppResources.Common_FingerprintMissing_DialogTitle, AvailablePageMessage(), AppResources.DialogService_PromptDialog_DefaultPositiveText);
                    return false;
                case ReminderType.ProfileConsent:
                    await DisplayAlert(AppResources.Common_FingerprintMissing_DialogTitle, AvailablePageMessage(), AppResources.DialogService_PromptDialog_DefaultPositiveText);
                    return false;
                case ReminderType.Profile:
                    await DisplayAlert(AppResources.Common_FingerprintMissing_DialogTitle, AvailablePageMessage(), AppResources.DialogService_PromptDialog_DefaultPositiveText);
                    return false;
                case ReminderType.HealthScheme:
                    await DisplayAlert(AppResources.Common_FingerprintMissing_DialogTitle, AvailablePageMessage(), AppResources.DialogService_PromptDialog_DefaultPositiveText);
                    return false;
            }
            // Reached by Appointment, Default and any other type left out of the switches above.
            return true;

        }

        /// <summary>
        /// Picks the explanation for the third gate from the municipality flag. When the flag is
        /// false, profile and health scheme reminders were already stopped at the second gate, so
        /// only journal and message reminders can receive the alternate text.
        /// </summary>
        private string AvailablePageMessage()
        {
            if (AppVersionSettings.IsMunicipalityCompatibleWith27AndAbove)
                return  AppResources.Common_MessagesAndJounalDisabled_LabelText;
            else
                return  AppResources.Common_MessagesAndJounalDisabled27_LabelText;
        }

        /// <summary>
        /// Uses the reminder Id as the lookup key and takes the first person returned, reduced to
        /// the Id string and full name that the Android message and journal view models take.
        /// </summary>
        private async System.Threading.Tasks.Task<PersonViewModel> GetPatientAsync(ReminderViewModel item)
        {
            var patientNotified = (await Repository.GetPatientsAsync(item.Id.ToString(), false)).FirstOrDefault();

            return new PersonViewModel
            {
                Id = patientNotified.Id.ToString(),
                Name = patientNotified.FullName,
            };
        }

        /// <summary>
        /// Wraps the page in a new NavigationPage so it gets its own stack and bar, then sets it as
        /// the detail, replacing whatever the detail held.
        /// </summary>
        private void FillDetailsPage(MasterDetailMainPage masterPage, Page page)
        {
            var navigationPage = new NavigationPage(page);
            // The colour comes from the application resource dictionary by key and is cast to
            // Color, so the key must exist and hold a Color.
            navigationPage.BarBackgroundColor = (Color)Application.Current.Resources["BackgroundColor"];
            masterPage.Detail = navigationPage;
        }

        /// <summary>
        /// Opens the About page on this page's navigation stack, with the shared exception handler
        /// passed to both view model and page.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs args)
        {
            var aboutPage = new AboutPage(new AboutViewModel(ExceptionHandler), ExceptionHandler);
            await Navigation.PushAsync(aboutPage);
        }
    }
}
