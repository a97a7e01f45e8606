/*
 * Loads the signed-in user's persons with their health schemes and questions from the repository,
 * turns them into person view models for display, and submits the selected person's edited scheme
 * back. Loading and reappearing both rebuild the whole list and select its first entry. On
 * municipalities flagged as compatible with 28 and above, other persons without journal and health
 * scheme access are dropped, and the confidential answer fields are mapped. SaveCommand runs
 * SaveAsync, which validates the selected person through IsPersonValidAsync and then submits a
 * Person rebuilt from the view models. The success dialog appears only after the submit has
 * finished without an exception.
 */
using Core.DomainModels;
using Core.DomainServices;
using Presentation.Forms.Business;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using XLabs.Ioc;

namespace Presentation.Forms.ViewModels
{
    public class HealthViewModel : ViewModelBase
    {

        private List<Person> patients;
        private List<PersonViewModel> personViewModels;
        private PersonViewModel selectedPerson;
       

        /// <summary>
        /// Only the exception handler is injected; the repository, session, dialog service and
        /// version settings are fetched from the XLabs resolver, so they must be registered before
        /// this view model is created.
        /// </summary>
        public HealthViewModel(IExceptionHandler exceptionHandler) : base(exceptionHandler)
        {
            TK2Repository = Resolver.Resolve<ITK2Repository>();
            UserSession = Resolver.Resolve<ITK2UserSession>();
            DialogService = Resolver.Resolve<IDialogService>();
            AppVersionSettings = Resolver.Resolve<IAppVersionSettings>();
            SaveCommand = new Command(async () => await SaveAsync());
        }

        private Command saveCommand;
        public Command SaveCommand
        {
            get { return saveCommand; }
            set
            {
                // Reference-equal values return early, so rebinding the same command raises no
                // PropertyChanged.
                if (object.Equals(saveCommand, value))
                    return;

                this.saveCommand = value;
                RaisePropertyChanged(nameof(SaveCommand));
            }
        }

        public List<Person> Patients
        {
            get { return patients; }
            set
            {
                if (object.Equals(Patients, value))
                    return;

                this.Set(ref patients, value);
                RaisePropertyChanged(nameof(Patients));
            }
        }

        public List<PersonViewModel> PersonViewModels
        {
            get { return personViewModels; }
            set
            {
                // The same-instance check means that assigning the very list already held
                // announces nothing, even if its items changed.
                if (object.Equals(PersonViewModels, value))
                    return;

                this.Set(ref personViewModels, value);
                // AnyPersonsAvailable, IsVisible and NoAccessText have no backing fields and are
                // computed from PersonViewModels, so they are announced here; without this their
                // bindings would keep showing the values from before the load.
                RaisePropertyChanged(nameof(AnyPersonsAvailable));
                RaisePropertyChanged(nameof(IsVisible));
                RaisePropertyChanged(nameof(NoAccessText));
                RaisePropertyChanged(nameof(PersonViewModels));
            }
        }

        public bool AnyPersonsAvailable
        {
            get
            {
                // Before the first load the list is null, which counts as no persons instead of
                // throwing.
                if (PersonViewModels == null)
                {
                    return false;
                }
                return PersonViewModels.Any();
            }
        }

        public PersonViewModel SelectedPerson
        {
            get { return selectedPerson; }
            set
            {
                if (object.Equals(selectedPerson, value))
                    return;

                this.Set(ref selectedPerson, value);
                RaisePropertyChanged(nameof(SelectedPerson));
            }
        }


        public bool IsVisible
        {
            get
            {
                // Changes to the session flag alone are not announced; this value is re-read only
                // when PersonViewModels is set.
                return UserSession.ShowJournalAndMessages && AnyPersonsAvailable;
            }
        }

        public string NoAccessText
        {
            get
            {
                // A missing person list takes precedence over the disabled flag: with the flag off
                // and an empty list, the no-access text is shown. When the content is visible the
                // text is empty.
                if (IsVisible == false)
                {
                    if (AnyPersonsAvailable == false)
                    {
                        return AppResources.Common_NoHealthSchemeAccess_LabelText;
                    }

                    if (UserSession.ShowJournalAndMessages == false)
                    {
                        return AppResources.Common_MessagesAndJounalDisabled_LabelText;
                    }
                }
                return "";
            }
        }

        private ITK2Repository TK2Repository { get; }
        private ITK2UserSession UserSession { get; }
        private IDialogService DialogService { get; }
        public IAppVersionSettings AppVersionSettings { get; }

        protected override async Task OnLoadAsync()
        {
            // The list is assigned before the selection so that the selection comes from the new
            // list; an empty list leaves SelectedPerson null.
            this.PersonViewModels = await LoadPersonViewModelsAsync();
            this.SelectedPerson = this.PersonViewModels.FirstOrDefault();
        }

        protected override async Task OnReappearAsync()
        {
             // Reappearing replaces the selection with the first entry, even if another person was
             // selected before.
             this.PersonViewModels = await LoadPersonViewModelsAsync();
             this.SelectedPerson = this.PersonViewModels.FirstOrDefault();
         }
          
        /// <summary>
        /// henter data fra repository
        /// </summary>
        private async Task<List<PersonViewModel>> LoadPersonViewModelsAsync()
        {
            var persons = await TK2Repository.HelbredsSkemaAndSpoergsmaalAsync(UserSession.UserId);

            // On older municipality versions every returned person is kept without any access
            // check.
            if(AppVersionSettings.IsMunicipalityCompatibleWith28AndAbove)
            {
                // The loop runs over a copy because entries are removed from persons inside it;
                // removing from the list being enumerated would throw.
                var personsCopy = persons.ToList();
                foreach(var person in personsCopy)
                {
                    // The user's own record is always kept. Every other person costs one awaited
                    // access call, made one after another, and is removed when that call returns
                    // false.
                    if (UserSession.UserId != person.Id.ToString())
                    {

                        var allowAccessToJournalDocumentsAndHealthScheme = await TK2Repository.GetAllowAccessToJournalDocumentsAndHealthScheme(UserSession.UserId, person.Id.ToString());

                        if (!allowAccessToJournalDocumentsAndHealthScheme)
                        {
                            persons.Remove(person);
                        }
                    }
                }
            }

           var viewModels = new List<PersonViewModel>();

            foreach (var person in persons)
            {
                
                // The numeric Id is stored as a string here, and SaveAsync turns it back into an
                // int with int.Parse.
                var viewModel = new PersonViewModel
                {
                    Name = person.FullName,
                    BorgerBookingAccess = person.BorgerBookingAccess,
                    DefaultClinicAddress = person.DefaultClinicAddress,
                    DefaultClinicId = person.DefaultClinicId,
                    DefaultClinicName = person.DefaultClinicName,
                    DefaultPersonelId = person.DefaultPersonelId,
                    DefaultPersonelName = person.DefaultPersonelName,
                    Email = person.Email,
                    FamilierelationId = person.FamilierelationId,
                    ConsentForParentChildRelation = person.ConsentForParentChildRelation,
                    ConsentOptions = person.ConsentOptions,
                    HasConsentOptions = person.ConsentOptions.Any(),
                    GivenNames = person.GivenNames,
                    HasDigitalMail = person.HasDigitalMail,
                    IsConsentSet = person.IsConsentSet,
                    IsHealthSchemeTooOld = person.IsHealthSchemeTooOld,
                    Mobile = person.Mobile,
                    MobileNumberValidated = person.MobileNumberValidated,
                    MobileNumberValidationCode = person.MobileNumberValidationCode,
                    NotifyByDigitalPost = person.NotifyByDigitalPost,
                    NotifyByEmailWhenNewReminder = person.NotifyByEmailWhenNewReminder,
                    NotifyByEmailWhenTimeChanged = person.NotifyByEmailWhenTimeChanged,
                    NotifyByNemSMS = person.NotifyByNemSMS,
                    NotifyBySMSWhenNewReminder = person.NotifyBySMSWhenNewReminder,
                    EmailChoice = person.EmailChoice,
                    NotifyBySMSWhenTimeChanged = person.NotifyBySMSWhenTimeChanged,
                    PresentConsentRules = person.PresentConsentRules,
                    SurName = person.SurName,
                    Telephone = person.Telephone,
                    Id = person.Id.ToString(),
                    ConfirmationGiven = person.ConfirmationGiven,
                    RequiresDoctorsName = person.RequiresDoctorsName,
                    RequiresNoteWhenYes = person.RequiresNoteWhenYes,
                    HealthSchemeQuestions = FillHealthSchemeQuestions(person).ToList(),
                    HealthSchemeViewModel = FillHealthScheme(person)
                };
                viewModels.Add(viewModel);
            }

            return viewModels;
        }

        private HealthSchemeViewModel FillHealthScheme(Person person)
        {
            // The Id assigned here is the person's Id, and SaveAsync sends this same value as the
            // HealthScheme Id.
            return new HealthSchemeViewModel
            {
                    DoctorsComments = person.HealthScheme.DoctorsComments,
                    DoctorsName = person.HealthScheme.DoctorsName,
                    DoctorsTelephone = person.HealthScheme.DoctorsTelephone,
                    Id = person.Id,
                    RequiresConfirmation = person.HealthScheme.RequiresConfirmation
            };
        }

        private IList<HealthSchemeQuestionViewModel> FillHealthSchemeQuestions(Person person)
        {
            List<HealthSchemeQuestionViewModel> list = new List<HealthSchemeQuestionViewModel>();

            foreach(var q in person.HealthSchemeQuestions)
            {
                // An unanswered question (null Answer) starts in the view model as false.
                var hq = new HealthSchemeQuestionViewModel
                    {
                        Text = q.Text,
                        Active = q.Active,
                        Answer = q.Answer.GetValueOrDefault(),
                        Id = q.Id,
                        Medication = q.Medication,
                        Note = q.Note,
                        Priority = q.Priority 
                    };

                // On older versions Confidential and IsConfidentialVisible are left at their
                // defaults.
                if (AppVersionSettings.IsMunicipalityCompatibleWith28AndAbove)
                {
                    hq.Confidential = q.Confidential;
                    // The confidential option is shown only on the user's own record when that
                    // person is under 18. For example, a user whose UserId is "42" and who is 16
                    // sees it on the record with Id 42, but not on a child's record.
                    hq.IsConfidentialVisible = person.Id.ToString() == UserSession.UserId && person.IsAgeUnder18;
                }

                list.Add(hq);
            }

            return list;
        }

        /// <summary>
        /// gemmer data
        /// </summary>
        private async Task SaveAsync()
        {
            // The flag is set only after the submit returns, so a failed validation or an
            // exception leaves it false and no success dialog appears.
            bool showSuccessMessage = false;

            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
               {
                   try
                   {
               // The using block disposes the loading scope even when validation fails or the
               // submit throws.
               using (LoadingManager.CreateLoadingScope())
               {
                   // Validation dialogs are shown while the loading scope is still open; on
                   // failure nothing is submitted.
                   if (await IsPersonValidAsync())
                   {
                       // Only the Id, the scheme and the questions are sent; the contact and
                       // notification fields of the person view model are not part of this Person.
                       var person = new Person
                       {
                           Id = int.Parse(SelectedPerson.Id),

                           HealthScheme = new HealthScheme
                           {
                               Id = SelectedPerson.HealthSchemeViewModel.Id,
                               DoctorsComments = SelectedPerson.HealthSchemeViewModel.DoctorsComments,
                               DoctorsName = SelectedPerson.HealthSchemeViewModel.DoctorsName,
                               DoctorsTelephone = SelectedPerson.HealthSchemeViewModel.DoctorsTelephone,
                               RequiresConfirmation = SelectedPerson.RequiresConfirmation

                           },

                           HealthSchemeQuestions = SelectedPerson.HealthSchemeQuestions.Select(q => new HealthSchemeQuestion
                           {
                               Active = q.Active,
                               Answer = q.Answer,
                               Id = q.Id,
                               Medication = q.Medication,
                               Note = q.Note,
                               Priority = q.Priority,
                               Text = q.Text,
                               Confidential = q.Confidential
                           }).ToList(),


                       };

                       // The submit is passed CancellationToken.None, so it cannot be cancelled
                       // from here.
                       await this.TK2Repository.HealthScheme_SubmitAsync(person, CancellationToken.None);
                       showSuccessMessage = true;
                   }

               }
                    }
                    catch (Exception)
                    {
                        // The flag is cleared before the exception is rethrown, so the wrapper
                        // still receives it and no success message follows.
                        showSuccessMessage = false;
                        throw;
                    }
                  
               });

            // The success dialog is shown outside the wrapper and after the loading scope has been
            // disposed.
            if (showSuccessMessage)
            {
                await DialogService.ShowMessageAsync("Dine ændringer er gemt.", "Gemt", "Ok");
            }
           
        }

        /// <summary>
        /// The rules are checked in order, and only the first failing rule shows its dialog before
        /// returning false. For example, a scheme that requires confirmation which has not been
        /// given stops at the first rule, even if the doctor's name is also empty.
        /// </summary>
        private async Task<bool> IsPersonValidAsync()
        {
            if (SelectedPerson.HealthSchemeViewModel.RequiresConfirmation && SelectedPerson.ConfirmationGiven == false)
            {
                await DialogService.ShowMessageAsync("Det skal bekræftes at opdateringen til helbredsskemaet er læst.", "Fejl", "Ok");
                return false;
            }

            if(SelectedPerson.RequiresNoteWhenYes)
            {
                // This fails when any question answered yes has an empty or whitespace-only note;
                // a note of "  " on a yes answer fails, and no answers pass without a note.
                if(SelectedPerson.HealthSchemeQuestions.Any(a => string.IsNullOrWhiteSpace(a.Note) && a.Answer.Value))
                {
                    await DialogService.ShowMessageAsync("Er spørgsmålet besvaret med 'Ja' skal der udfyldes en bemærkning.", "Fejl", "Ok");
                    return false;
                }
            }

            if (SelectedPerson.RequiresNoteWhenYes)
            {
                // A null note yields a null length, so that comparison is false and it passes. A
                // yes note of exactly 1000 characters passes, while one of 1001 fails; long notes
                // on no answers are not checked.
                if (SelectedPerson.HealthSchemeQuestions.Any(a => a.Note?.Length > 1000 && a.Answer.Value))
                {
                    await DialogService.ShowMessageAsync("Bemærkingsfeltet må max være 1000 karakterer.", "Fejl", "Ok");
                    return false;
                }
            }


            // The doctor's name is required only when the person demands it, and whitespace counts
            // as empty.
            if(SelectedPerson.RequiresDoctorsName && string.IsNullOrWhiteSpace(SelectedPerson.HealthSchemeViewModel.DoctorsName))
            {
                await DialogService.ShowMessageAsync("Lægens navn skal være udfyldt.", "Fejl", "Ok");
                return false;
            }

            return true;
        }

    }
}
