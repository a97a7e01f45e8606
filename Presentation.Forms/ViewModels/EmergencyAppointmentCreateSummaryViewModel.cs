/*
 * Supports the summary step of creating an emergency appointment, holding the patient view model
 * and appointment view model it is given so a view can bind to them. Its single command shows the
 * logged-in municipality's consent text in an info dialog. The dialog, settings storage and
 * translation services are resolved from the XLabs resolver when it is constructed.
 */
using Infrastructure.DataAccess.Models;
using Presentation.Forms.Business;
using Presentation.Forms.Business.Model;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Resources;
using XLabs.Ioc;

namespace Presentation.Forms.ViewModels
{
    public class EmergencyAppointmentCreateSummaryViewModel 
    {
        public EmergencyAppointmentCreateSummaryViewModel(EmergencyAppointmentPatientViewModel emergencyAppointmentPatientViewModel, AppointmentViewModel appointment)
        {
            DialogService = Resolver.Resolve<IDialogService>();
            UserSettingsStorage = Resolver.Resolve<IUserSettingsStorage>();
            TranslationService = Resolver.Resolve<ITranslationService>();

            EmergencyAppointmentPatient = emergencyAppointmentPatientViewModel;
            Appointment = appointment;

            InfoCommand = new Xamarin.Forms.Command(Info);

        }

        public Xamarin.Forms.Command InfoCommand { get; }

        /// <summary>
        /// Public setters let the patient and appointment be swapped after construction, but
        /// nothing here raises change notifications for them.
        /// </summary>
        public EmergencyAppointmentPatientViewModel EmergencyAppointmentPatient { get; set; }

        public AppointmentViewModel Appointment { get; set; }

        private IDialogService DialogService { get; }

        private IUserSettingsStorage UserSettingsStorage { get; }

        private ITranslationService TranslationService { get; }

        private void Info()
        {
            int municipalityCode = UserSettingsStorage.GetLoggedInMunicipalityCode();
            // Settings are read for the municipality currently logged in, so the consent text
            // follows the active login.
            SettingsDto settings = UserSettingsStorage.GetUserSettings(municipalityCode);
            // The Danish and English consent texts from the settings are passed together with a
            // bundled resource message, leaving the choice between them to the translation
            // service.
            string message = TranslationService.Translate(
              settings.Municipality.ConsentMessageDanish,
              settings.Municipality.ConsentMessageEnglish,
              AppResources.Common_ConsentDetails_DialogMessage);

            DialogService.ShowMessageAsync(message, AppResources.Common_Info_DialogTitle, AppResources.DialogService_PromptDialog_DefaultPositiveText);
        }
    }
}
