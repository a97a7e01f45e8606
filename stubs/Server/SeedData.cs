// Stand-in for the data of the municipality's TK2 booking backend and of the settings service:
// the shapes of seed.json, which StubServer loads afresh on every start.
using System.Collections.Generic;
using Core.DomainModels;
using Shared.ServiceModel.Settings;

namespace Server
{
    public class Seed
    {
        /// <summary>The X-ApiKey the settings service accepts: the key the app sends.</summary>
        public string ApiKey { get; set; }
        public string SettingsApiVersion { get; set; }
        public List<Municipality> Municipalities { get; set; }
    }

    /// <summary>
    /// The settings service's profile of a municipality, and its TK2 backend. Url is a path on the
    /// stub server until the start fills in the host.
    /// </summary>
    public class Municipality : MunicipalityDto
    {
        public string ApiVersion { get; set; }
        public string ContactText { get; set; }
        public int LimitTimeSlotDays { get; set; }
        public bool DisableCancelAppointment { get; set; }
        public bool ShowEmergencyAppointments { get; set; }
        public int MaxMoves { get; set; }
        public MobileAppSettingsDto MobileAppSettings { get; set; }
        public EmergencyAppointmentSettings EmergencyAppointment { get; set; }
        public List<ClinicData> Clinics { get; set; }
        public List<Account> Users { get; set; }
        public List<Person> Persons { get; set; }
        public List<BookingNeed> BookingNeeds { get; set; }
        public List<AppointmentData> Appointments { get; set; }
        public List<ReminderData> Reminders { get; set; }
        public List<JournalData> JournalEntries { get; set; }
        public List<MessageData> Messages { get; set; }
    }

    public class Account
    {
        public string CprNumber { get; set; }
        public string Password { get; set; }
        public string ActivationCode { get; set; }
        public int PersonId { get; set; }
        public AccessLevel AccessFlags { get; set; }
    }

    /// <summary>Extra (emergency) appointments: taken at the patient's own clinic.</summary>
    public class EmergencyAppointmentSettings
    {
        public int LengthInMinutes { get; set; }
        public string MeetingDescription { get; set; }
        public string MeetingCode { get; set; }
    }

    /// <summary>A clinic with its dentist and its opening hours ("08:00-15:00") by weekday name.</summary>
    public class ClinicData : Clinic
    {
        public int PersonelId { get; set; }
        public string PersonelName { get; set; }
        public Dictionary<string, string> OpeningHours { get; set; }
    }

    /// <summary>Seeded with a day counted from today and a Danish time of day, so it stays ahead.</summary>
    public class AppointmentData : Appointment
    {
        public int NeedId { get; set; }
        public int MoveCount { get; set; }
        public int DaysFromToday { get; set; }
        public string At { get; set; }
        public int Minutes { get; set; }
    }

    public class ReminderData : Reminder
    {
        public int PersonId { get; set; }
    }

    public class JournalData : JournalEntry
    {
        public int PersonId { get; set; }
    }

    public class MessageData
    {
        public int Id { get; set; }
        public int PatientId { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public string DocumentNote { get; set; }
        public System.DateTime Date { get; set; }
        public bool Read { get; set; }
        public string AttachmentName { get; set; }
        public string AttachmentText { get; set; }
    }
}
