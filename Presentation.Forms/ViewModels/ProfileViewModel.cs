/*
 * Shows and edits the profiles the repository returns for the user. OnLoadAsync loads them, maps
 * each Person to a PersonViewModel and selects one, and the commands then act on that selection.
 * Sending an SMS code, checking it and saving each run inside the base class's exception handler
 * and a loading scope, and any failure text from the backend is shown in a dialog. IsSmsCodeSent
 * and IsSmsCodeValidated track the SMS check for the selected person only, and they are reset
 * whenever the selection changes. Saving maps the edited view model back to a new Person, so a
 * field added to PersonViewModel is only saved once it is copied there too.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Core.DomainModels;
using Core.DomainServices;
using Presentation.Forms.Business;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Resources;
using Xamarin.Forms;
using XLabs.Ioc;

namespace Presentation.Forms.ViewModels
{
    /// <summary>
    /// The profiles of the persons the user may see: contact details, notifications, the SMS
    /// check of the mobile number, consent and access for persons with custody. Fody raises
    /// PropertyChanged from the auto-properties through the base class.
    /// </summary>
    public class ProfileViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing field for SelectedPerson, whose setter also resets the SMS state.
        /// </summary>
        private PersonViewModel selectedPerson;

        /// <summary>
        /// Apart from the exception handler passed to the base, the dependencies come from the
        /// XLabs resolver. Nothing is loaded here: Persons stays null until OnLoadAsync has run.
        /// </summary>
        public ProfileViewModel(IExceptionHandler exceptionHandler) : base(exceptionHandler)
        {
            TK2Repository = Resolver.Resolve<ITK2Repository>();
            UserSession = Resolver.Resolve<ITK2UserSession>();
            DialogService = Resolver.Resolve<IDialogService>();
            AppVersionSettings = Resolver.Resolve<IAppVersionSettings>();
            // Each command runs an async method from an async lambda, so Execute returns at the
            // first await and the work finishes later. The SMS and save methods route their errors
            // through ExceptionHandler.
            SendSmsCodeCommand = new Command(async () => await SendSmsCodeAsync());
            ValidateSmsCodeCommand = new Command(async () => await ValidateSmsCodeAsync());
            // Only shows the consent explanation and changes no state.
            ConsentInfoCommand = new Command(async () => await DialogService.ShowMessageAsync(AppResources.ProfilePage_Consent_Dialog, AppResources.Common_Info_DialogTitle, AppResources.DialogService_PromptDialog_DefaultPositiveText));
            SaveSelectedProfileCommand = new Command(async () => await SaveSelectedProfileAsync());
        }

        public Command SendSmsCodeCommand { get; }
        public Command ValidateSmsCodeCommand { get; }
        public Command ConsentInfoCommand { get; }

        /// <summary>
        /// The page asks the user before it runs this.
        /// </summary>
        public Command SaveSelectedProfileCommand { get; }

        /// <summary>
        /// Null until the first load completes, which ParentWithChildrenWithAddressProtection
        /// checks for.
        /// </summary>
        public List<PersonViewModel> Persons { get; private set; }

        public PersonViewModel SelectedPerson
        {
            get => selectedPerson;
            set
            {
                selectedPerson = value;
                // Each person starts without a sent code, validated as the backend says.
                IsSmsCodeSent = false;
                // A person the backend already marked as validated starts with IsSmsCodeValidated
                // true. A null selection, as from an empty list, gives false.
                IsSmsCodeValidated = value?.MobileNumberValidated ?? false;
            }
        }

        /// <summary>
        /// True only after the backend answered "success" to a code request for the selected
        /// person. A successful validation or a new selection clears it again.
        /// </summary>
        public bool IsSmsCodeSent { get; private set; }

        /// <summary>
        /// Starts from the selected person's MobileNumberValidated and afterwards holds the result
        /// of the last validation.
        /// </summary>
        public bool IsSmsCodeValidated { get; private set; }

        public bool ShowJournalAndMessages => UserSession.ShowJournalAndMessages;

        public bool IsSMSValidationRequired => AppVersionSettings.SMSValidationRequired;

        public bool HideEmailOnProfile => AppVersionSettings.HideEmailOnProfile;

        /// <summary>
        /// The mail notifications go by email, by Digital Post or both; hidden when neither is used.
        /// </summary>
        public bool ShowEmail => !AppVersionSettings.HideEmailOnProfile || !AppVersionSettings.HideDigitalMail;

        /// <summary>
        /// AlwaysDigitalMail or a hidden email gives "Digital Post"; failing that, a hidden Digital
        /// Post gives "Email", and otherwise both are named. For example, AlwaysDigitalMail false,
        /// HideEmailOnProfile false and HideDigitalMail true gives "Email".
        /// </summary>
        public string MailPropertyText =>
            AppVersionSettings.AlwaysDigitalMail || AppVersionSettings.HideEmailOnProfile ? "Digital Post"
            : AppVersionSettings.HideDigitalMail ? "Email" : "Email og Digital Post";

        /// <summary>
        /// True when any loaded person other than the user has address protection, and false before
        /// Persons is loaded. Both ids are compared as text.
        /// </summary>
        public bool ParentWithChildrenWithAddressProtection =>
            Persons != null && Persons.Any(person => person.Id != UserSession.UserId && person.AddressProtection);

        public string ParentWithChildrenWithAddressProtectionText => "Et eller flere af dine børn har navne- og adressebeskyttelse.";

        /// <summary>
        /// False while no person is selected.
        /// </summary>
        public bool PatientWithAddressProtection => SelectedPerson != null && SelectedPerson.AddressProtection;

        public string PatientWithAddressProtectionText => "Der er navne- og adressebeskyttelse på denne person.";

        private ITK2Repository TK2Repository { get; }
        private ITK2UserSession UserSession { get; }
        private IDialogService DialogService { get; }
        private IAppVersionSettings AppVersionSettings { get; }

        protected override async Task OnLoadAsync()
        {
            // An empty result leaves Persons empty and SelectedPerson null, which resets both SMS
            // flags to false.
            var persons = await TK2Repository.GetPatientsAsync(UserSession.UserId, false);
            // Mapping reads the current settings and UserId, so IsAccessControlVisible is fixed at
            // load time and only changes on the next load.
            Persons = persons.Select(MapToViewModel).ToList();
            // The user's own profile first, when it is among them.
            SelectedPerson = Persons.FirstOrDefault(person => person.Id == UserSession.UserId) ?? Persons.FirstOrDefault();
        }

        /// <summary>
        /// Builds the view model for one person. ConsentOptions is enumerated directly, while a
        /// null FamilyRelations counts as empty. The selected consent option is the one whose Key
        /// equals the person's current consent value cast to int, or null when none matches.
        /// </summary>
        private PersonViewModel MapToViewModel(Person person)
        {
            // Keys become ints so they can be compared with the consent value here and cast back
            // to the enum when saving.
            var consentOptions = new ObservableCollection<ConsentOptionViewModel>(
                person.ConsentOptions.Select(option => new ConsentOptionViewModel { Key = (int)option.Key, Name = option.Value }));
            // Only relations with custody are kept, and this list is what SaveSelectedProfileAsync
            // sends back as FamilyRelations.
            var personsWithCustody = (person.FamilyRelations ?? new List<PersonFamilyRelation>()).Where(relation => relation.HasCustody).ToList();

            // For example, on a 2.8-compatible municipality, the user's own profile at age 16 with
            // one custody relation shows access control. The same person loaded for a parent does
            // not, since the Id must equal UserId.
            return new PersonViewModel
            {
                Id = person.Id.ToString(),
                Name = person.FullName,
                GivenNames = person.GivenNames,
                SurName = person.SurName,
                Telephone = person.Telephone,
                Mobile = person.Mobile,
                MobileNumberValidated = person.MobileNumberValidated,
                Email = person.Email,
                NotifyByEmailWhenTimeChanged = person.NotifyByEmailWhenTimeChanged,
                NotifyByEmailWhenNewReminder = person.NotifyByEmailWhenNewReminder,
                NotifyBySMSWhenTimeChanged = person.NotifyBySMSWhenTimeChanged,
                NotifyBySMSWhenNewReminder = person.NotifyBySMSWhenNewReminder,
                NotifyByDigitalPost = person.NotifyByDigitalPost,
                NotifyByNemSMS = person.NotifyByNemSMS,
                EmailChoice = person.EmailChoice,
                HasDigitalMail = person.HasDigitalMail,
                FamilierelationId = person.FamilierelationId,
                ConsentForParentChildRelation = person.ConsentForParentChildRelation,
                HasConsentOptions = consentOptions.Any(),
                ConsentOptionsViewModels = consentOptions,
                SelectedConsentOptionsViewModel = consentOptions.FirstOrDefault(option => option.Key == (int)person.ConsentForParentChildRelation),
                PersonsWithCustody = personsWithCustody,
                IsPersonAge15OrAbove = person.Age >= 15,
                // Only a young person's own profile, on 2.8 and above, decides what those with
                // custody may see.
                IsAccessControlVisible = AppVersionSettings.IsMunicipalityCompatibleWith28AndAbove
                    && person.Id.ToString() == UserSession.UserId && person.IsAge15OrAboveAndUnder18 && personsWithCustody.Any(),
                AddressProtection = person.AddressProtection,
                NotificationIgnoreAddressProtection = person.NotificationIgnoreAddressProtection
            };
        }

        /// <summary>
        /// Asks the backend to text a code to the selected person's current Mobile, with Id parsed
        /// back to the int it was mapped from. The loading scope ends before any dialog opens, and
        /// any reply other than "success" is shown to the user as the error message.
        /// </summary>
        private async Task SendSmsCodeAsync()
        {
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                string result;
                using (LoadingManager.CreateLoadingScope())
                {
                    result = await TK2Repository.SendSmsCodeAsync(int.Parse(SelectedPerson.Id), SelectedPerson.Mobile);
                }

                // The reply is compared exactly, so a different casing or added whitespace counts
                // as a failure.
                IsSmsCodeSent = result == "success";
                if (!IsSmsCodeSent)
                {
                    await DialogService.ShowMessageAsync(result, AppResources.Common_ErrorTitle_ErrorMessage, AppResources.DialogService_PromptDialog_DefaultPositiveText);
                }
            });
        }

        /// <summary>
        /// Sends the code the user typed, together with the id and mobile number. On success the
        /// person is marked validated locally, so a later save sends MobileNumberValidated as true,
        /// and the sent state is cleared so a new code can be requested. On failure
        /// IsSmsCodeValidated becomes false and a fixed Danish message is shown.
        /// </summary>
        private async Task ValidateSmsCodeAsync()
        {
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                using (LoadingManager.CreateLoadingScope())
                {
                    IsSmsCodeValidated = await TK2Repository.ValidateSmsCodeAsync(int.Parse(SelectedPerson.Id), SelectedPerson.Mobile, SelectedPerson.MobileNumberValidationCode);
                }

                if (IsSmsCodeValidated)
                {
                    SelectedPerson.MobileNumberValidated = true;
                    IsSmsCodeSent = false;
                }
                else
                {
                    await DialogService.ShowMessageAsync("Koden er ikke korrekt.", AppResources.Common_ErrorTitle_ErrorMessage, AppResources.DialogService_PromptDialog_DefaultPositiveText);
                }
            });
        }

        /// <summary>
        /// Saves the selected person as a new Person built from its view model. Only the fields
        /// listed are set, so HasDigitalMail, for example, is not among them. The selection is read
        /// once into person, so the same object supplies every field. Consent comes from the
        /// selected option's Key cast back to the enum, or stays as loaded when no option is
        /// selected.
        /// </summary>
        private async Task SaveSelectedProfileAsync()
        {
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                var person = SelectedPerson;
                string result;
                using (LoadingManager.CreateLoadingScope())
                {
                    result = await TK2Repository.SaveProfileAsync(new Person
                    {
                        Id = int.Parse(person.Id),
                        GivenNames = person.GivenNames,
                        SurName = person.SurName,
                        Telephone = person.Telephone,
                        Mobile = person.Mobile,
                        MobileNumberValidated = person.MobileNumberValidated,
                        Email = person.Email,
                        NotifyByEmailWhenTimeChanged = person.NotifyByEmailWhenTimeChanged,
                        NotifyByEmailWhenNewReminder = person.NotifyByEmailWhenNewReminder,
                        NotifyBySMSWhenTimeChanged = person.NotifyBySMSWhenTimeChanged,
                        NotifyBySMSWhenNewReminder = person.NotifyBySMSWhenNewReminder,
                        NotifyByDigitalPost = person.NotifyByDigitalPost,
                        NotifyByNemSMS = person.NotifyByNemSMS,
                        EmailChoice = person.EmailChoice,
                        FamilierelationId = person.FamilierelationId,
                        ConsentForParentChildRelation = person.SelectedConsentOptionsViewModel == null
                            ? person.ConsentForParentChildRelation
                            : (GenereltSamtykkeValgMuligheder)person.SelectedConsentOptionsViewModel.Key,
                        FamilyRelations = person.PersonsWithCustody,
                        AddressProtection = person.AddressProtection,
                        NotificationIgnoreAddressProtection = person.NotificationIgnoreAddressProtection
                    });
                }

                // Any other reply is shown as it is, as the error text.
                if (result == "success")
                {
                    await DialogService.ShowMessageAsync("Dine ændringer er gemt.", "Gemt", "Ok");
                }
                else
                {
                    await DialogService.ShowMessageAsync(result, AppResources.Common_ErrorTitle_ErrorMessage, AppResources.DialogService_PromptDialog_DefaultPositiveText);
                }
            });
        }
    }
}
