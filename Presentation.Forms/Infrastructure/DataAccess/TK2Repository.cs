/*
 * Maps each repository call onto one relative backend endpoint through ApiClient. Reads become GET
 * requests with the query string built here, and writes become POST requests whose anonymous
 * object is serialized as the JSON body. String ids pass through Uri.EscapeDataString, while
 * numeric ids and booleans are formatted directly. Dates go out in two forms: Day sends only the
 * date for slot queries, and Time sends date and time without zone for bookings. Client errors
 * reach the caller unchanged, except the health scheme submission, which also turns a reply other
 * than "success" into an exception.
 */
using Core.DomainModels;
using Core.DomainServices;
using Infrastructure.DataAccess.Models;
using Newtonsoft.Json.Linq;
using Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Infrastructure.DataAccess
{
    /// <summary>
    /// Reads and writes the municipality's TK2 backend. The backend answers in the shape of
    /// Core.DomainModels, so most answers deserialize straight into them.
    /// </summary>
    public class TK2Repository : ITK2Repository
    {
        #region Constructor

        public TK2Repository(ITK2ApiClient apiClient)
        {
            apiClient.ThrowIfParameterIsNull(nameof(apiClient));
            ApiClient = apiClient;
        }

        #endregion Constructor

        #region Properties

        public ITK2ApiClient ApiClient { get; }

        #endregion Properties

        #region ITK2Repository

        public Task<bool> LoginAsync(UserDto userDto, string tk2BackendVersion)
        {
            // The anonymous property names become the JSON field names: CprNumber, Password and
            // ActivationCode from userDto, plus Tk2BackendVersion. A null userDto throws
            // NullReferenceException here, before any request is made.
            return ApiClient.PostAsync<bool>("Login", new
            {
                userDto.CprNumber,
                userDto.Password,
                userDto.ActivationCode,
                Tk2BackendVersion = tk2BackendVersion
            });
        }

        public Task<string> GetLoggedInUserId() => ApiClient.GetAsync<string>("LoggedInUserId");

        public Task<AccessLevel> GetAccessFlagsAsync() => ApiClient.GetAsync<AccessLevel>("AccessFlags");

        public Task<MobileAppSettingsDto> GetMobileAppSettingsAsync() => ApiClient.GetAsync<MobileAppSettingsDto>("MobileAppSettings");

        public Task<string> GetApiVersionAsync() => ApiClient.GetAsync<string>("ApiVersion");

        public Task<IList<Reminder>> GetRemindersOverviewAsync() => ApiClient.GetAsync<IList<Reminder>>("Reminders");

        public Task<IList<Person>> GetPatientsAsync(string userId, bool journalAccessOnly)
        {
            // userId is escaped, so a null userId throws ArgumentNullException before the request.
            // journalAccessOnly goes through bool.ToString, so the query reads True or False.
            return ApiClient.GetAsync<IList<Person>>($"Patients?personId={Uri.EscapeDataString(userId)}&journalAccessOnly={journalAccessOnly}");
        }

        public Task<IEnumerable<Appointment>> GetAppointmentsAsync(string userId)
        {
            return ApiClient.GetAsync<IEnumerable<Appointment>>($"Appointments?userId={Uri.EscapeDataString(userId)}");
        }

        public Task<IList<BookingNeed>> GetAppointmentBookingNeedsAsync(string userId)
        {
            return ApiClient.GetAsync<IList<BookingNeed>>($"BookingNeeds?userId={Uri.EscapeDataString(userId)}");
        }

        public Task<BookingNeed> GetAppointmentBookingNeedAsync(int needId, int patientId)
        {
            return ApiClient.GetAsync<BookingNeed>($"BookingNeed?needId={needId}&patientId={patientId}");
        }

        public Task<IEnumerable<Appointment>> GetAppointmentTimeSlotsAsync(int patientId, int clinicId, DateTime start, DateTime end, int bookingNeedId, int lengthInMinutes)
        {
            // Start and end reach the backend as dates only, because Day drops their time of day.
            // The clinic, booking need and slot length go as plain integers.
            return ApiClient.GetAsync<IEnumerable<Appointment>>(
                $"TimeSlots?patientId={patientId}&clinicId={clinicId}&start={Day(start)}&end={Day(end)}&bookingNeedId={bookingNeedId}&lengthInMinutes={lengthInMinutes}");
        }

        public Task<IEnumerable<Appointment>> GetAppointmentEditTimeSlotsAsync(int appointmentId, DateTime date)
        {
            return ApiClient.GetAsync<IEnumerable<Appointment>>($"EditTimeSlots?appointmentId={appointmentId}&date={Day(date)}");
        }

        public async Task<DateTime> GetAppointments_LimitTimeSlotDays()
        {
            // The backend returns a number of days, which is added to today's local midnight. For
            // example, 30 yields 00:00 thirty days from today, which the booking screen uses as
            // the last pickable date.
            return DateTime.Today.AddDays(await ApiClient.GetAsync<int>("Appointments_LimitTimeSlotDays"));
        }

        public async Task<bool> GetAppointments_DisableCancelAppointmentAsync()
        {
            return await ApiClient.GetAsync<bool>("Appointments_DisableCancelAppointment");
        }

        public Task<bool> GetAppointments_ShowEmergencyAppointments() => ApiClient.GetAsync<bool>("Appointments_ShowEmergencyAppointments");

        public Task<string> AppointmentCreateSubmit(int patientId, int needId, DateTime date, string comment, int personelId, string personelName)
        {
            // Date goes through Time, so seconds are kept and no offset is sent. The reply string
            // is passed back to the caller as is.
            return ApiClient.PostAsync<string>("AppointmentCreate", new
            {
                PatientId = patientId,
                NeedId = needId,
                Date = Time(date),
                Comment = comment,
                PersonelId = personelId,
                PersonelName = personelName
            });
        }

        public Task<string> AppointmentEditSubmit(int appointmentId, int personelId, DateTime date, string comment)
        {
            return ApiClient.PostAsync<string>("AppointmentEdit", new
            {
                AppointmentId = appointmentId,
                PersonelId = personelId,
                Date = Time(date),
                Comment = comment
            });
        }

        public Task<string> AppointmentCancelSubmit(int appointmentId)
        {
            return ApiClient.PostAsync<string>("AppointmentCancel", new { AppointmentId = appointmentId });
        }

        public Task<string> AppointmentEmergencyCreateSubmitAsync(int patientId, int personelId, string personelName, DateTime date, string comment)
        {
            // Same body as an ordinary booking, but without NeedId, sent to the emergency
            // endpoint.
            return ApiClient.PostAsync<string>("EmergencyAppointmentCreate", new
            {
                PatientId = patientId,
                PersonelId = personelId,
                PersonelName = personelName,
                Date = Time(date),
                Comment = comment
            });
        }

        public Task<string> GetContactTextAsync() => ApiClient.GetAsync<string>("ContactText");

        public Task<IList<Clinic>> GetContactClinicsAsync() => ApiClient.GetAsync<IList<Clinic>>("ContactClinics");

        public Task<IList<Person>> HelbredsSkemaAndSpoergsmaalAsync(string userId)
        {
            return ApiClient.GetAsync<IList<Person>>($"HealthSchemes?userId={Uri.EscapeDataString(userId)}");
        }

        public Task<bool> GetAllowAccessToJournalDocumentsAndHealthScheme(string userId, string personId)
        {
            return ApiClient.GetAsync<bool>(
                $"AllowAccessToJournalDocumentsAndHealthScheme?userId={Uri.EscapeDataString(userId)}&personId={Uri.EscapeDataString(personId)}");
        }

        public async Task HealthScheme_SubmitAsync(Person person, CancellationToken cancellationToken)
        {
            // The whole person object is the body. Any reply other than exactly "success" becomes
            // the message of the thrown exception, including a null reply.
            var result = await ApiClient.PostAsync<string>("HealthScheme", person);
            if (result != "success")
            {
                throw new InvalidOperationException(result);
            }
        }

        public Task<IList<JournalEntry>> GetJournalEntriesAsync(string personId)
        {
            return ApiClient.GetAsync<IList<JournalEntry>>($"JournalEntries?personId={Uri.EscapeDataString(personId)}");
        }

        public Task<IList<Message>> GetMessagesAsync(string personId)
        {
            return ApiClient.GetAsync<IList<Message>>($"Messages?personId={Uri.EscapeDataString(personId)}");
        }

        /// <summary>
        /// The reply string is read and discarded. The Task completes once the backend accepts the
        /// request, or faults on a non-success status.
        /// </summary>
        public Task MarkMessageReadAsync(int messageId) => ApiClient.PostAsync<string>("MessageRead", new { MessageId = messageId });

        public async Task<Attachment> GetMessageAttachmentAsync(int messageId)
        {
            // Read as a JObject so the fields can be taken one by one. Json.NET's byte[] cast
            // turns the base64 Content string into bytes, which the MemoryStream wraps in memory
            // for the caller to dispose.
            var file = await ApiClient.GetAsync<JObject>($"MessageAttachment?messageId={messageId}");
            return new Attachment((string)file["AttachmentName"], new MemoryStream((byte[])file["Content"]));
        }

        /// <summary>
        /// The profile is sent whole, and the backend's reply text is handed back unchanged.
        /// </summary>
        public Task<string> SaveProfileAsync(Person person) => ApiClient.PostAsync<string>("Profile", person);

        public Task<string> SendSmsCodeAsync(int personId, string mobile)
        {
            // Asks the backend to send a code to the given mobile number for this person.
            return ApiClient.PostAsync<string>("SmsCode", new { PersonId = personId, Mobile = mobile });
        }

        public Task<bool> ValidateSmsCodeAsync(int personId, string mobile, string code)
        {
            // The backend answers true or false for the person, mobile and code combination.
            return ApiClient.PostAsync<bool>("SmsCodeValidation", new { PersonId = personId, Mobile = mobile, Code = code });
        }

        public Task<IList<Person>> GetEmergencyAppointmentPatientsAsync(string userId)
        {
            return ApiClient.GetAsync<IList<Person>>($"EmergencyAppointmentPatients?userId={Uri.EscapeDataString(userId)}");
        }

        public Task<IEnumerable<Appointment>> GetEmergencyAppointmentTimeSlotsAsync(int patientId, DateTime date)
        {
            // Only the day of date is sent, matching the one-day load of the emergency booking
            // screen.
            return ApiClient.GetAsync<IEnumerable<Appointment>>($"EmergencyTimeSlots?patientId={patientId}&date={Day(date)}");
        }

        #endregion ITK2Repository

        /// <summary>
        /// Uses a fixed pattern in invariant culture, so the query never depends on the device
        /// culture: four-digit year, month and day joined by hyphens. Kind is ignored, so a UTC
        /// value gives its UTC day.
        /// </summary>
        private static string Day(DateTime date) => date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

        /// <summary>
        /// The wall-clock time without zone: the backend reads it as Danish time, as the pages show
        /// it.
        /// </summary>
        private static string Time(DateTime date) => date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
    }
}
