/*
 * Builds the list of open emergency slots for one patient and one day. Each load first refreshes
 * the picker's upper bound, then fetches the day's slots and maps them to AppointmentViewModel
 * items. Every load is wrapped in a new NotifyTaskCompletion assigned to AvailableAppointments, so
 * bindings follow the newest one. Loads start from the constructor, from RefreshCommand and from
 * each change of SelectedDate. Earlier loads keep running, and a load sets
 * HasAppointmentsOnSelectedDate only if its date is still the selected one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.DomainServices;
using Presentation.Forms.DataFormatters;
using PropertyChanged;
using Xamarin.Forms;
using XLabs.Ioc;

namespace Presentation.Forms.ViewModels
{
    /// <summary>
    /// Extra (emergency) booking screen model. It loads the open slots of one day for the patient
    /// and reloads whenever SelectedDate changes.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class EmergencyAppointmentCreateViewModel : Refreshable, IViewModel
    {
        /// <summary>
        /// Starts at the current moment, time of day included, so the first query is for today.
        /// </summary>
        private DateTime selectedDate = DateTime.Now;

        public EmergencyAppointmentCreateViewModel(EmergencyAppointmentPatientViewModel emergencyAppointmentPatientViewModel)
        {
            Repository = Resolver.Resolve<ITK2Repository>();
            DateTimeFormatter = Resolver.Resolve<IDateTimeFormatter>();
            RefreshCommand = new Command(InitializeData);
            // Stays at MaxValue until the first load replaces it with the backend's limit, so the
            // picker is unbounded meanwhile.
            DatePickerMax = DateTime.MaxValue;
            // Must be set before InitializeData, because LoadData reads its Id.
            EmergencyAppointmentPatientViewModel = emergencyAppointmentPatientViewModel;
            InitializeData();
        }

        public EmergencyAppointmentPatientViewModel EmergencyAppointmentPatientViewModel { get; }

        public DateTime SelectedDate
        {
            get => selectedDate;
            set
            {
                // An equal value, time of day included, skips the reload.
                if (DateTime.Equals(selectedDate, value))
                {
                    return;
                }

                selectedDate = value;
                // Every change starts a fresh load, replacing the wrapper of the earlier one.
                InitializeData();
            }
        }

        public NotifyTaskCompletion<List<AppointmentViewModel>> AvailableAppointments { get; private set; }

        public bool HasAppointmentsOnSelectedDate { get; set; }

        public DateTime DatePickerMax { get; set; }

        private ITK2Repository Repository { get; }
        private IDateTimeFormatter DateTimeFormatter { get; }

        private void InitializeData() =>
            AvailableAppointments = new NotifyTaskCompletion<List<AppointmentViewModel>>(LoadData());

        private async Task<List<AppointmentViewModel>> LoadData()
        {
            // Captured before the awaits, so the query and the later check both use the date this
            // load started with, even if SelectedDate changes meanwhile.
            var date = SelectedDate;
            DatePickerMax = await Repository.GetAppointments_LimitTimeSlotDays();
            var appointments = await Repository.GetEmergencyAppointmentTimeSlotsAsync(EmergencyAppointmentPatientViewModel.Id, date);
            // Slot starts arrive in UTC and are shown in Danish time.
            var result = appointments.Select(appointment => new AppointmentViewModel
                                     {
                                         PersonelName = appointment.PersonelName,
                                         PatientName = appointment.PatientName,
                                         PersonelId = appointment.PersonelId,
                                         PatientId = EmergencyAppointmentPatientViewModel.Id,
                                         Date = DateTimeFormatter.ConvertUtcToDanishTimeZone(appointment.Start),
                                         Clinic = appointment.Clinic,
                                         MeetingDescription = appointment.MeetingDescription,
                                         MeetingCode = appointment.MeetingCode
                                     })
                                     .ToList();

            // On the Danish day, unless a newer load for another date has started since.
            if (date == SelectedDate)
            {
                HasAppointmentsOnSelectedDate = result.Any(appointment => appointment.Date.Day == date.Day);
            }
            return result;
        }
    }
}
