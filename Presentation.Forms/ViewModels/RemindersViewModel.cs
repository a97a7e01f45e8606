/*
 * Loads the logged-in user's reminder list, along with the access flags and the municipality logo
 * shown beside it. The constructor and RefreshCommand both start InitializeData, which is async
 * void. Construction therefore returns before any data arrives, and the Fody-woven change
 * notifications update bindings later. InitializeData runs inside the exception handler. It fills
 * the session's access level first, then starts the reminder load, then sets the logo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.DomainServices;
using Xamarin.Forms;
using System.Threading.Tasks;
using PropertyChanged;
using Presentation.Forms.DependencyServices;
using XLabs.Ioc;
using Presentation.Forms.Business;

namespace Presentation.Forms.ViewModels
{
    [AddINotifyPropertyChangedInterface]
    public class RemindersViewModel : Refreshable, IViewModel
    {
        private readonly ITK2Repository repository;
        private readonly ITK2UserSession session;
        private readonly ISettingsRepository settingsRepository;
        private readonly IFileStorageService fileStorageService;
        private readonly IUserSettingsStorage userSettingsStorage;

        public string LogoImageSource { get; private set; }

        public NotifyTaskCompletion<List<ReminderViewModel>> Reminders { get; private set; }

        private IExceptionHandler ExceptionHandler { get; }

        public RemindersViewModel() : base()
        {
            ExceptionHandler = Resolver.Resolve<IExceptionHandler>();
            repository = Resolver.Resolve<ITK2Repository>();
            session = Resolver.Resolve<ITK2UserSession>();
            settingsRepository = Resolver.Resolve<ISettingsRepository>();
            fileStorageService = Resolver.Resolve<IFileStorageService>();
            userSettingsStorage = Resolver.Resolve<IUserSettingsStorage>();

            RefreshCommand = new Command(InitializeData);

            InitializeData();
        }
        /// <summary>
        /// Refreshes the access flags before the reminders load starts.
        /// </summary>
        public async void InitializeData()
        {
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                await FillAccessLevelAsync();
                // LoadData is started but not awaited here. Its task goes to NotifyTaskCompletion,
                // so FillLogo runs while reminders are still loading.
                Reminders = new NotifyTaskCompletion<List<ReminderViewModel>>(LoadData());
                FillLogo();
            });
        }

        private async Task FillAccessLevelAsync()
        {
            var flags = await repository.GetAccessFlagsAsync();
            session.FillAccessLevel(flags);
        }

        /// <summary>
        /// Reads the stored settings for the logged-in municipality. If no entry exists, an
        /// exception is thrown, and InitializeData's exception handler receives it.
        /// </summary>
        private void FillLogo()
        {
            var municipalityCode = userSettingsStorage.GetLoggedInMunicipalityCode();
            var settingsDto = userSettingsStorage.GetUserSettings(municipalityCode);
            var logoFileName = settingsDto.Municipality.Logo;
            this.LogoImageSource = fileStorageService.GetTempFilePath(logoFileName);
            Application.Current.Resources["LogoBackgroundColor"] = Color.FromHex(settingsDto.Municipality.LogoBackgroundColor);
        }

        /// <summary>
        /// Retries once when the first call returns no reminders. The second result is used as it
        /// is, even if it is empty too. Each reminder's Subject becomes the view model's Message.
        /// </summary>
        private async Task<List<ReminderViewModel>> LoadData()
        {
            var remindersFromRepo = await repository.GetRemindersOverviewAsync();

            if (remindersFromRepo.Count == 0)
            {
                remindersFromRepo = await repository.GetRemindersOverviewAsync();
            }

            return remindersFromRepo.Select(reminder => new ReminderViewModel { Id = reminder.Id, Message = reminder.Subject, ReminderType = reminder.ReminderType }).ToList();
        }
    }
}
