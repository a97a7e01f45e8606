/*
 * Loads the current user's appointments and maps each one to a row view model, converting its UTC
 * start to Danish time. When both the compatibility flag and the consent-license flag are set, it
 * also fetches the user's patients and looks up each appointment's patient to decide whether
 * consent info is shown. The constructor resolves its services and starts a load. The refresh
 * command repeats that load by replacing the Appointments wrapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.DomainServices;
using Presentation.Forms.Business;
using Presentation.Forms.DataFormatters;
using Presentation.Forms.DependencyServices;
using PropertyChanged;
using Xamarin.Forms;

namespace Presentation.Forms.ViewModels
{
    [AddINotifyPropertyChangedInterface]
    public class AppointmentsViewModel : Refreshable, IViewModel
    {
        public AppointmentsViewModel()
        {
            UserSession = XLabs.Ioc.Resolver.Resolve<ITK2UserSession>();
            Repository = XLabs.Ioc.Resolver.Resolve<ITK2Repository>();
            DateTimeFormatter = XLabs.Ioc.Resolver.Resolve<IDateTimeFormatter>();
            ExceptionHandler = XLabs.Ioc.Resolver.Resolve<IExceptionHandler>();
            AppVersionSettings = XLabs.Ioc.Resolver.Resolve<IAppVersionSettings>();
            RefreshCommand = new Command(InitializeData);
            InitializeData();
        }

        public NotifyTaskCompletion<List<AppointmentViewModel>> Appointments { get; private set; }

        public bool IsRefreshVisible { get; set; }

        private ITK2UserSession UserSession { get; }
        private ITK2Repository Repository { get; }
        private IDateTimeFormatter DateTimeFormatter { get; }
        private IExceptionHandler ExceptionHandler { get; }
        private IAppVersionSettings AppVersionSettings { get; }

        /// <summary>
        /// Replaces Appointments with a wrapper around a fresh load task, so bindings get a new
        /// object on each refresh; the task is not awaited here.
        /// </summary>
        public async void InitializeData()
        {
            Appointments = new NotifyTaskCompletion<List<AppointmentViewModel>>(LoadData());
        }

        private async Task<List<AppointmentViewModel>> LoadData()
        {
            var appointments = await Repository.GetAppointmentsAsync(UserSession.UserId);

            var viewModelAppointments = new List<AppointmentViewModel>();

            // The patient lookup runs only when both flags are true. Otherwise the else branch
            // maps the same fields without ShowConsentInfoOnBookingConfirmation, which leaves it
            // at the view model's default.
            if (AppVersionSettings.IsMunicipalityCompatibleWith27AndAbove && AppVersionSettings.HasConsentLicense)
            {
                IList<Core.DomainModels.Person> patients = new List<Core.DomainModels.Person>();
                // Skips the patient request when there are no appointments, because an empty
                // result would leave nothing to match.
                if (appointments.Any())
                {
                    patients = await Repository.GetPatientsAsync(UserSession.UserId, false);
                }

                // Each appointment maps to one row, in repository order, and every row's consent
                // lookup searches the same patient list.
                viewModelAppointments = appointments
                    .Select(appointment => new AppointmentViewModel
                    {
                        Id = appointment.Id,
                        PatientName = appointment.PatientName,
                        PatientId = appointment.PersonId,
                        PersonelId = appointment.PersonelId,
                        PersonelName = appointment.PersonelName,
                        Date = DateTimeFormatter.ConvertUtcToDanishTimeZone(appointment.Start),
                        Clinic = appointment.Clinic,
                        MeetingDescription = appointment.MeetingDescription,
                        MeetingCode = appointment.MeetingCode,
                        IsEditable = appointment.Editable,
                        MaxMoveExceeded = appointment.MaxMoveExceeded,
                        Comment = appointment.Comment,
                        ShowConsentInfoOnBookingConfirmation = GetShowConsentInfoOnBookingConfirmation(appointment, patients)
                    })
                    .ToList();
            }
            else
            {
               viewModelAppointments = appointments
                   .Select(appointment => new AppointmentViewModel
                   {
                       Id = appointment.Id,
                       PatientName = appointment.PatientName,
                       PatientId = appointment.PersonId,
                       PersonelId = appointment.PersonelId,
                       PersonelName = appointment.PersonelName,
                       Date = DateTimeFormatter.ConvertUtcToDanishTimeZone(appointment.Start),
                       Clinic = appointment.Clinic,
                       MeetingDescription = appointment.MeetingDescription,
                       MeetingCode = appointment.MeetingCode,
                       IsEditable = appointment.Editable,
                       MaxMoveExceeded = appointment.MaxMoveExceeded,
                       Comment = appointment.Comment
                   })
                   .ToList();
            }

            return viewModelAppointments;
        }

        /// <summary>
        /// Returns the consent-info flag of the patient whose Id equals the appointment's PersonId.
        /// The search is a linear scan for each appointment, so n appointments and m patients cost
        /// up to n×m comparisons.
        /// </summary>
        private bool GetShowConsentInfoOnBookingConfirmation(Core.DomainModels.Appointment appointment, IList<Core.DomainModels.Person> patients)
        {
            var patient = patients.FirstOrDefault(p => p.Id == appointment.PersonId);

            // A missing patient yields false, so an appointment for someone who is not in the
            // fetched list never shows consent info. If several patients share an Id, the first
            // match wins.
            if (patient == null)
            {
                return false;
            }

            return patient.ShowConsentInfoOnBookingConfirmation;
        }
    }
}
