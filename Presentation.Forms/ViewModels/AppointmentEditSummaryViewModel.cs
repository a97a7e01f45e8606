/*
 * Backs a summary shown when an existing appointment is edited. It pairs the existing appointment
 * with its new version and holds a remaining comment length, all as bindable properties through
 * ObservableObject. The info command shows the same municipality consent message as the create
 * summary.
 */
using Presentation.Forms.Business;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Resources;
using XLabs.Ioc;

namespace Presentation.Forms.ViewModels
{
    public class AppointmentEditSummaryViewModel : ObservableObject
    {
        private int maxRemainingCommentLength;

        private static readonly int MaxDefaultCommentLength = 230;
        private AppointmentViewModel appointmentEdit;
        private AppointmentViewModel appointmentNew;

        public AppointmentEditSummaryViewModel(AppointmentViewModel existingAppointment, AppointmentViewModel newAppointment)
        {
            DialogService = Resolver.Resolve<IDialogService>();
            UserSettingsStorage = Resolver.Resolve<IUserSettingsStorage>();
            TranslationService = Resolver.Resolve<ITranslationService>();

            AppointmentEdit = existingAppointment;
            AppointmentNew = newAppointment;
            InfoCommand = new Xamarin.Forms.Command(Info);
        }

        public Xamarin.Forms.Command InfoCommand { get; }

        public AppointmentViewModel AppointmentEdit
        {
            get => appointmentEdit;
            set
            {
                // The static object.Equals treats two nulls as equal and otherwise uses
                // AppointmentViewModel's Equals, so reassigning the same instance raises no
                // notification.
                if (Equals(appointmentEdit, value))
                    return;

                appointmentEdit = value;
                RaisePropertyChanged(nameof(AppointmentEdit));
            }
        }

        public AppointmentViewModel AppointmentNew
        {
            get => appointmentNew;
            set
            {
                if (Equals(appointmentNew, value))
                    return;

                appointmentNew = value;
                RaisePropertyChanged(nameof(AppointmentNew));
            }
        }

        public int MaxRemainingCommentLength
        {
            get => maxRemainingCommentLength;
            set
            {
                // An unchanged value returns early, so setting 120 twice does nothing the second
                // time.
                if (maxRemainingCommentLength == value)
                    return;

                Set(ref maxRemainingCommentLength, value, nameof(MaxRemainingCommentLength));
                RaisePropertyChanged(nameof(MaxRemainingCommentLength));
            }
        }

        private IDialogService DialogService { get; }

        private IUserSettingsStorage UserSettingsStorage { get; }

        private ITranslationService TranslationService { get; }

        private void Info()
        {
            // The settings are read on every call, so the message follows whichever municipality
            // is logged in when the command runs. TranslationService picks the Danish or English
            // consent text, with the bundled resource text as fallback.
            var municipalityCode = UserSettingsStorage.GetLoggedInMunicipalityCode();
            var userSettings = UserSettingsStorage.GetUserSettings(municipalityCode);

            string message = TranslationService.Translate(
                danishTranslation: userSettings.Municipality.ConsentMessageDanish,
                englishTranslation: userSettings.Municipality.ConsentMessageEnglish,
                fallbackTranslation: AppResources.Common_ConsentDetails_DialogMessage);

            // The dialog task is not awaited, so Info returns once the dialog is requested.
            DialogService.ShowMessageAsync(
                message: message,
                title: AppResources.Common_Info_DialogTitle,
                positiveText: AppResources.DialogService_PromptDialog_DefaultPositiveText);
        }
    }
}
