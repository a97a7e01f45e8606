/*
 * Loads the patients who may get an emergency appointment for the session's current user and wraps
 * them in EmergencyAppointmentPatientViewModel items that carry the booking checks. Each load,
 * from the constructor or from RefreshCommand, replaces Patients with a new NotifyTaskCompletion.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.DomainServices;
using PropertyChanged;
using Xamarin.Forms;
using XLabs.Ioc;

namespace Presentation.Forms.ViewModels
{
    /// <summary>
    /// The patients the user may book an extra (emergency) appointment for. RefreshCommand reloads
    /// them.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class EmergencyAppointmentPatientsViewModel : Refreshable, IViewModel
    {
        public EmergencyAppointmentPatientsViewModel()
        {
            UserSession = Resolver.Resolve<ITK2UserSession>();
            Repository = Resolver.Resolve<ITK2Repository>();
            RefreshCommand = new Command(InitializeData);
            InitializeData();
        }

        public NotifyTaskCompletion<List<EmergencyAppointmentPatientViewModel>> Patients { get; private set; }

        private ITK2UserSession UserSession { get; }
        private ITK2Repository Repository { get; }

        private void InitializeData()
        {
            Patients = new NotifyTaskCompletion<List<EmergencyAppointmentPatientViewModel>>(LoadData());
        }

        private async Task<List<EmergencyAppointmentPatientViewModel>> LoadData()
        {
            // UserId is read at load time, so a refresh after RenewUser queries the new user.
            var patients = await Repository.GetEmergencyAppointmentPatientsAsync(UserSession.UserId);

            // Name comes from FullName, and the check flags are copied one to one, ready for the
            // booking screen to read.
            return patients.Select(patient => new EmergencyAppointmentPatientViewModel
            {
                Id = patient.Id,
                Name = patient.FullName,
                RequiresConfirmation = patient.RequiresConfirmation,
                IsHealthSchemeTooOld = patient.IsHealthSchemeTooOld,
                IsConsentSet = patient.IsConsentSet
            }).ToList();
        }
    }
}
