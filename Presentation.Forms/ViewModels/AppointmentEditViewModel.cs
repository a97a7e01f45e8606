/*
 * Offers alternative time slots for moving an existing appointment. For the selected date it
 * fetches edit slots keyed by the appointment's id and maps each into an AppointmentViewModel
 * whose start passes through ConvertUtcToDanishTimeZone. The list is exposed as a task wrapper.
 * Changing SelectedDate or running RefreshCommand reloads, and each load also refreshes the date
 * picker's upper limit and the flag for slots on the selected day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Presentation.Forms.DataFormatters;
using Xamarin.Forms;
using Core.DomainServices;
using XLabs.Ioc;
 using System.ComponentModel;
 using System.Runtime.CompilerServices;
using PropertyChanged;

namespace Presentation.Forms.ViewModels
{
    public class AppointmentEditViewModel : Refreshable, IViewModel, INotifyPropertyChanged
    {

        /// <summary>
        /// Appointment must be set before InitializeData, because LoadData reads Appointment.Id and
        /// its MeetingDescription. Services are resolved first for the same reason.
        /// </summary>
        public AppointmentEditViewModel(AppointmentViewModel appointment)
        {
            UserSession = Resolver.Resolve<ITK2UserSession>();
            Repository = Resolver.Resolve<ITK2Repository>();
            DateTimeFormatter = Resolver.Resolve<IDateTimeFormatter>();
            RefreshCommand = new Command(InitializeData);
            DatePickerMax = DateTime.MaxValue;
            Appointment = appointment;
            InitializeData();
        }

        public AppointmentViewModel Appointment
        {
            get => _appointment;
            private set
            {
                if (Equals(_appointment, value))
                {
                    return;
                }

                _appointment = value;
                OnPropertyChanged();
            }
        }
        public DateTime SelectedDate
        {
            get => _selectedDate;
            // Any value with different ticks starts a reload. Reassigning the identical value
            // returns early.
            set
            {
                if (DateTime.Equals(_selectedDate, value))
                {
                    return;
                }

                _selectedDate = value;
                OnPropertyChanged();
                InitializeData();
            }
        }

        public DateTime DatePickerMax
        {
            get => _datePickerMax;
            set
            {
                if (DateTime.Equals(_datePickerMax, value))
                {
                    return;
                }

                _datePickerMax = value;
                OnPropertyChanged();
            }
        }

        public NotifyTaskCompletion<List<AppointmentViewModel>> AvailableAppointments
        {
            get => _availableAppointments;
            private set
            {
                if (Equals(AvailableAppointments, value))
                {
                    return;
                }

                _availableAppointments = value;
                OnPropertyChanged();
            }
        }

        public bool HasAppointmentsOnSelectedDate
        {
            get => _hasAppointmentsOnSelectedDate;
            set
            {
                if (_hasAppointmentsOnSelectedDate == value)
                {
                    return;
                }

                _hasAppointmentsOnSelectedDate = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The class lists INotifyPropertyChanged itself, so bindings that subscribe through that
        /// interface get this event. It hides any same-named member inherited from Refreshable and
        /// is the one OnPropertyChanged raises.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged;

        private ITK2UserSession UserSession { get; }
        private ITK2Repository Repository { get; }
        private IDateTimeFormatter DateTimeFormatter { get; }

        private AppointmentViewModel _appointment;
        /// <summary>
        /// Initial value is the current local time, including time of day.
        /// </summary>
        private DateTime _selectedDate = DateTime.Now;
        private DateTime _datePickerMax;
        private NotifyTaskCompletion<List<AppointmentViewModel>> _availableAppointments;
        private bool _hasAppointmentsOnSelectedDate;

        /// <summary>
        /// Each call wraps a new LoadData task without cancelling an older one. It then sets the
        /// flag to true, so the flag reads true while slots load. LoadData assigns the real value
        /// when it ends with SelectedDate unchanged.
        /// </summary>
        private void InitializeData()
        {
            AvailableAppointments =
                new NotifyTaskCompletion<List<AppointmentViewModel>>(LoadData());
            HasAppointmentsOnSelectedDate = true;
        }

        private async Task<List<AppointmentViewModel>> LoadData()
        {
            // The limit is fetched before the date is read. A date change during this await is
            // therefore picked up by this same load, and the staleness check compares against that
            // later value.
            DatePickerMax = await Repository.GetAppointments_LimitTimeSlotDays();
            var date = SelectedDate;
            var appointments = await Repository.GetAppointmentEditTimeSlotsAsync(
                Appointment.Id,
                date);
            // MeetingDescription comes from the appointment being moved, so every slot carries the
            // same text. MaxMoveExceeded and Comment are copied from each slot.
            var result = appointments.Select(slot =>
                                         new AppointmentViewModel
                                         {
                                             PersonelName = slot.PersonelName,
                                             PersonelId = slot.PersonelId,
                                             PatientId = slot.PersonId,
                                             PatientName = slot.PatientName,
                                             Date = DateTimeFormatter.ConvertUtcToDanishTimeZone(slot.Start),
                                             Clinic = slot.Clinic,
                                             MeetingDescription = Appointment.MeetingDescription,
                                             MeetingCode = slot.MeetingCode,
                                             MaxMoveExceeded = slot.MaxMoveExceeded,
                                             Comment = slot.Comment
                                         })
                                     .ToList();
            // Set from the same fetch as the returned list, on the Danish day, unless a newer load
            // for another date has started since.
            if (date == SelectedDate)
            {
                // Only the day of month is compared: a slot converting to day 3 counts when
                // date.Day is 3, and one on day 4 does not.
                HasAppointmentsOnSelectedDate = result.Where(x => x.Date.Day == date.Day)
                                                      .Any();
            }
            return result;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
