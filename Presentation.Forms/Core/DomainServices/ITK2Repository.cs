using Core.DomainModels;
using Infrastructure.DataAccess.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Core.DomainServices
{
	/// <summary>
	/// The municipality's TK2 booking backend. Every member but LoginAsync needs the session that
	/// LoginAsync opens. The submit members answer "success" or the backend's error text.
	/// Appointment and slot times come back in UTC; the dates given to the submit members are Danish
	/// local time, as the pages hold them.
	/// </summary>
	public interface ITK2Repository
	{
		/// <summary>
		/// The backend refuses a login whose version is not its own, so the app never talks to a
		/// backend it reads as another version.
		/// </summary>
		Task<bool> LoginAsync(UserDto userDto, string tk2BackendVersion);
		Task<string> GetLoggedInUserId();
		Task<AccessLevel> GetAccessFlagsAsync();
		/// <summary>
		/// Backends from 2.7 only.
		/// </summary>
		Task<MobileAppSettingsDto> GetMobileAppSettingsAsync();
		Task<string> GetApiVersionAsync();
		Task<IList<Reminder>> GetRemindersOverviewAsync();
		/// <summary>
		/// The person with the given id (a reminder's id gives the person the reminder is about)
		/// and, when it is the logged-in user, then the family members the user may see; with
		/// journalAccessOnly, only persons whose journal, messages and documents the user may see.
		/// </summary>
		Task<IList<Person>> GetPatientsAsync(string userId, bool journalAccessOnly);
		Task<IEnumerable<Appointment>> GetAppointmentsAsync(string userId);
		/// <summary>
		/// The needs of the user and family that have no appointment yet.
		/// </summary>
		Task<IList<BookingNeed>> GetAppointmentBookingNeedsAsync(string userId);
		Task<BookingNeed> GetAppointmentBookingNeedAsync(int needId, int patientId);
		/// <summary>
		/// Free slots of the clinic's opening hours on the days from start to end.
		/// </summary>
		Task<IEnumerable<Appointment>> GetAppointmentTimeSlotsAsync(int patientId, int clinicId, DateTime start, DateTime end, int bookingNeedId, int lengthInMinutes);
		/// <summary>
		/// Free slots for moving the appointment; each carries its comment and MaxMoveExceeded.
		/// </summary>
		Task<IEnumerable<Appointment>> GetAppointmentEditTimeSlotsAsync(int appointmentId, DateTime date);
		/// <summary>
		/// The last day slots may be picked, from today and the backend's limit in days.
		/// </summary>
		Task<DateTime> GetAppointments_LimitTimeSlotDays();
		/// <summary>
		/// The backend's DisableCancelAppointment setting (the caller stores its inverse as
		/// IsCancelable).
		/// </summary>
		Task<bool> GetAppointments_DisableCancelAppointmentAsync();
		Task<bool> GetAppointments_ShowEmergencyAppointments();
		Task<string> AppointmentCreateSubmit(int patientId, int needId, DateTime date, string comment, int personelId, string personelName);
		/// <summary>
		/// The comment is added to the appointment's comment.
		/// </summary>
		Task<string> AppointmentEditSubmit(int appointmentId, int personelId, DateTime date, string comment);
		Task<string> AppointmentCancelSubmit(int appointmentId);
		Task<string> AppointmentEmergencyCreateSubmitAsync(int patientId, int personelId, string personelName, DateTime date, string comment);
		Task<string> GetContactTextAsync();
		Task<IList<Clinic>> GetContactClinicsAsync();
		/// <summary>
		/// The user and family, each with the health scheme and its questions.
		/// </summary>
		Task<IList<Person>> HelbredsSkemaAndSpoergsmaalAsync(string userId);
		Task<bool> GetAllowAccessToJournalDocumentsAndHealthScheme(string userId, string personId);
		/// <summary>
		/// Throws with the backend's error text when the scheme is refused.
		/// </summary>
		Task HealthScheme_SubmitAsync(Person person, CancellationToken cancellationToken);
		Task<IList<JournalEntry>> GetJournalEntriesAsync(string personId);
		/// <summary>
		/// Newest first.
		/// </summary>
		Task<IList<Message>> GetMessagesAsync(string personId);
		Task MarkMessageReadAsync(int messageId);
		/// <summary>
		/// The caller owns the stream.
		/// </summary>
		Task<Attachment> GetMessageAttachmentAsync(int messageId);
		Task<string> SaveProfileAsync(Person person);
		Task<string> SendSmsCodeAsync(int personId, string mobile);
		/// <summary>
		/// A right code also makes the mobile number the person's validated number.
		/// </summary>
		Task<bool> ValidateSmsCodeAsync(int personId, string mobile, string code);
		/// <summary>
		/// The user and the family members the user may book for, with IsHealthSchemeTooOld,
		/// IsConsentSet and RequiresConfirmation.
		/// </summary>
		Task<IList<Person>> GetEmergencyAppointmentPatientsAsync(string userId);
		/// <summary>
		/// Free extra-appointment slots at the patient's own clinic.
		/// </summary>
		Task<IEnumerable<Appointment>> GetEmergencyAppointmentTimeSlotsAsync(int patientId, DateTime date);
	}
}
