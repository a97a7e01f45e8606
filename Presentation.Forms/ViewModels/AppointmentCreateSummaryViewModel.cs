/*
 * Backs a summary shown when an appointment is created. It holds the need and the appointment
 * passed in and offers an info command that shows the logged-in municipality's consent message. It
 * does not derive from ObservableObject, so replacing AppointmentNeed or Appointment raises no
 * change notification.
 */
using Presentation.Forms.Business;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Resources;
using XLabs.Ioc;

namespace Presentation.Forms.ViewModels
{
    public class AppointmentCreateSummaryViewModel
    {
        public AppointmentCreateSummaryViewModel(AppointmentNeedViewModel appointmentNeed, AppointmentViewModel appointment)
        {
            DialogService = Resolver.Resolve<IDialogService>();
            UserSettingsStorage = Resolver.Resolve<IUserSettingsStorage>();
            TranslationService = Resolver.Resolve<ITranslationService>();

            AppointmentNeed = appointmentNeed;
            Appointment = appointment;
            InfoCommand = new Xamarin.Forms.Command(Info);
        }

        public Xamarin.Forms.Command InfoCommand { get; }

        public AppointmentNeedViewModel AppointmentNeed { get; set; }

        public AppointmentViewModel Appointment { get; set; }

        private IDialogService DialogService { get; }

        private IUserSettingsStorage UserSettingsStorage { get; }

        private ITranslationService TranslationService { get; }

        private void Info()
        {
            // The user settings are looked up by the logged-in municipality code.
            // TranslationService then picks the consent text from the Danish and English texts set
            // for that municipality, falling back to the bundled resource message.
            var municipalityCode = UserSettingsStorage.GetLoggedInMunicipalityCode();
            var userSettings = UserSettingsStorage.GetUserSettings(municipalityCode);

            string message = TranslationService.Translate(
                danishTranslation: userSettings.Municipality.ConsentMessageDanish,
                englishTranslation: userSettings.Municipality.ConsentMessageEnglish,
                fallbackTranslation: AppResources.Common_ConsentDetails_DialogMessage);

            // The returned task is not awaited, so Info returns as soon as the dialog is
            // requested.
            DialogService.ShowMessageAsync(
                message: message,
                title: AppResources.Common_Info_DialogTitle,
                positiveText: AppResources.DialogService_PromptDialog_DefaultPositiveText);
        }
    }
}
