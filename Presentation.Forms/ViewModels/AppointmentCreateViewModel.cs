/*
 * Backs a screen for booking a new appointment from a booking need. For the selected date it
 * fetches the booking need and its time slots, and maps each slot into an AppointmentViewModel
 * whose start passes through ConvertUtcToDanishTimeZone. The result is exposed as a task wrapper.
 * Changing SelectedDate or running RefreshCommand starts a new load, and each load also updates
 * the date picker's upper limit and the flag for slots on the selected day.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Presentation.Forms.DataFormatters;
using Xamarin.Forms;
using Core.DomainServices;
using System.Threading.Tasks;
using XLabs.Ioc;
 using System.ComponentModel;
 using System.Runtime.CompilerServices;
using PropertyChanged;

namespace Presentation.Forms.ViewModels
{
    public class AppointmentCreateViewModel : Refreshable, IViewModel, INotifyPropertyChanged
    {

        /// <summary>
        /// Services are resolved and AppointmentNeed is assigned before InitializeData, because
        /// LoadData starts at once and reads Repository and AppointmentNeed.Id. DatePickerMax stays
        /// at DateTime.MaxValue only until a load returns the limit.
        /// </summary>
        public AppointmentCreateViewModel(AppointmentNeedViewModel appointmentNeed)
        {
            UserSession = Resolver.Resolve<ITK2UserSession>();
            Repository = Resolver.Resolve<ITK2Repository>();
            DateTimeFormatter = Resolver.Resolve<IDateTimeFormatter>();
            RefreshCommand = new Command(InitializeData);
            DatePickerMax = DateTime.MaxValue;
            AppointmentNeed = appointmentNeed;
            InitializeData();
        }

        public AppointmentNeedViewModel AppointmentNeed
        {
            get => _appointmentNeed;
            private set
            {
                if (Equals(_appointmentNeed, value))
                {
                    return;
                }

                _appointmentNeed = value;
                OnPropertyChanged();
            }
        }


        public DateTime SelectedDate
        {
            get => _selectedDate;
            // Any value with different ticks starts a new load, even the same day at another time.
            // Reassigning an identical value returns early and triggers no fetch.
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

        private AppointmentNeedViewModel _appointmentNeed;
        /// <summary>
        /// Starts at the current local time of day rather than midnight, and that value reaches the
        /// slot query.
        /// </summary>
        private DateTime _selectedDate = DateTime.Now;
        private NotifyTaskCompletion<List<AppointmentViewModel>> _availableAppointments;
        private bool _hasAppointmentsOnSelectedDate;
        private DateTime _datePickerMax;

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

        /// <summary>
        /// LoadData is called here, so it runs up to its first await before this returns. Each call
        /// replaces AvailableAppointments with a new wrapper, and an older task still running is
        /// not cancelled.
        /// </summary>
        private void InitializeData() =>
            AvailableAppointments =
                new NotifyTaskCompletion<List<AppointmentViewModel>>(LoadData());

        private async Task<List<AppointmentViewModel>> LoadData()
        {
            // Captured before any await, so the slot query and the check at the end both use the
            // date current when this load began.
            var date = SelectedDate;
            DatePickerMax = await Repository.GetAppointments_LimitTimeSlotDays();
            var bookingNeed = await Repository.GetAppointmentBookingNeedAsync(
                 AppointmentNeed.Id, AppointmentNeed.PatientId);
            // The same date is passed as both range bounds. Patient, clinic, id and length come
            // from the freshly fetched booking need, not from AppointmentNeed.
            var appointments = await Repository.GetAppointmentTimeSlotsAsync(
                bookingNeed.PatientId,
                bookingNeed.ClinicId,
                date,
                date,
                bookingNeed.Id,
                bookingNeed.LengthInMinutes);
            var result = appointments.Select(appointment => new AppointmentViewModel
                                      {
                                          PersonelName = appointment.PersonelName,
                                          PatientName = appointment.PatientName,
                                          PersonelId = appointment.PersonelId,
                                          PatientId = bookingNeed.PatientId,
                                          Date = DateTimeFormatter.ConvertUtcToDanishTimeZone(appointment.Start),
                                          Clinic = appointment.Clinic,
                                          MeetingDescription = appointment.MeetingDescription,
                                          MeetingCode = appointment.MeetingCode,
                                          ConsentNeed = bookingNeed.ConsentNeed
                                      })
                                      .ToList();

            // Set from the same fetch as the returned list, on the Danish day, unless a newer load
            // for another date has started since.
            if (date == SelectedDate)
            {
                // Only the day of month is compared: with date.Day 14, slots converting to days 14
                // and 15 give true, while slots only on day 15 give false.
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
