// Stand-in for the municipality's TK2 booking backend: what each call of the TK2 API does to the
// municipality's data, for the logged-in account. Times go out in UTC; times coming in without a
// zone are Danish time, as the app shows them. A person the account may not see throws
// UnauthorizedAccessException (403), an unknown id InvalidOperationException (404).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Core.DomainModels;

namespace Server
{
    public record LoginRequest(string CprNumber, string Password, string ActivationCode, string Tk2BackendVersion);

    public record BookingRequest(int AppointmentId, int PatientId, int NeedId, DateTime Date, string Comment, int PersonelId, string PersonelName);

    public record SmsRequest(int PersonId, string Mobile, string Code);

    public record MessageRequest(int MessageId);

    public class Tk2Backend
    {
        public const string Success = "success";
        static readonly TimeZoneInfo Danish = TimeZoneInfo.FindSystemTimeZoneById("Europe/Copenhagen");

        readonly StubState state;
        readonly Municipality m;
        readonly Account account;

        public Tk2Backend(StubState state, Municipality municipality, Account account)
        {
            this.state = state;
            m = municipality;
            this.account = account;
        }

        public static DateTime DanishToday => TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, Danish).Date;

        public static DateTime ToUtc(DateTime danish) =>
            TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(danish, DateTimeKind.Unspecified), Danish);

        Person Me => m.Persons.First(p => p.Id == account.PersonId);

        /// <summary>The relations to the account's children; a young person's relations to those with custody open nothing.</summary>
        IEnumerable<PersonFamilyRelation> MyRelations => (Me.FamilyRelations ?? new List<PersonFamilyRelation>()).Where(r => m.Persons.First(p => p.Id == r.FamilyMemberId).IsAgeUnder18);

        Person Visible(int id, bool journal = false)
        {
            if (id != Me.Id && !MyRelations.Any(r => r.FamilyMemberId == id && (!journal || r.AllowAccessToJournalAndDocuments)))
            {
                throw new UnauthorizedAccessException();
            }
            return m.Persons.First(p => p.Id == id);
        }

        /// <summary>The person, and when it is the account's own, the family it may see.</summary>
        List<Person> Family(int id, bool journal)
        {
            var person = Visible(id, journal);
            return person != Me ? new List<Person> { person }
                : MyRelations.Where(r => !journal || r.AllowAccessToJournalAndDocuments).Select(r => Visible(r.FamilyMemberId)).Prepend(Me).ToList();
        }

        public Account Login(LoginRequest r) => r.Tk2BackendVersion != m.Tk2BackendVersion ? null
            : m.Users.FirstOrDefault(u => u.CprNumber == r.CprNumber && u.Password == r.Password && u.ActivationCode == r.ActivationCode);

        public object LoggedInUserId() => Me.Id.ToString();
        public object AccessFlags() => account.AccessFlags;
        public object MobileAppSettings() => m.MobileAppSettings;
        public object ApiVersion() => m.ApiVersion;
        public object LimitTimeSlotDays() => m.LimitTimeSlotDays;
        public object DisableCancelAppointment() => m.DisableCancelAppointment;
        public object ShowEmergencyAppointments() => m.ShowEmergencyAppointments;
        public object ContactText() => m.ContactText;
        public object ContactClinics() => m.Clinics;

        public object Reminders()
        {
            var family = Family(Me.Id, false);
            return m.Reminders.Where(r => family.Any(p => p.Id == r.PersonId)).OrderByDescending(r => r.Date).ToList();
        }

        /// <summary>The id may also be a reminder's: FrontPage looks up a reminder's patient by it.</summary>
        public object Patients(int personId, bool journalAccessOnly)
        {
            var reminder = m.Persons.Any(p => p.Id == personId) ? null : m.Reminders.First(r => r.Id == personId);
            return Family(reminder?.PersonId ?? personId, journalAccessOnly);
        }

        public object Appointments(int userId)
        {
            var family = Family(userId, false);
            return m.Appointments.Where(a => family.Any(p => p.Id == a.PersonId)).Select(Dress).OrderBy(a => a.Start).ToList();
        }

        AppointmentData Dress(AppointmentData a)
        {
            a.PatientName = m.Persons.First(p => p.Id == a.PersonId).FullName;
            a.MaxMoveExceeded = a.MoveCount >= m.MaxMoves;
            return a;
        }

        public object BookingNeeds(int userId)
        {
            var family = Family(userId, false);
            return m.BookingNeeds.Where(n => !n.HasAppointment && family.Any(p => p.Id == n.PatientId)).Select(Dress).ToList();
        }

        public object BookingNeed(int needId, int patientId)
        {
            Visible(patientId);
            return Dress(m.BookingNeeds.First(n => n.Id == needId && n.PatientId == patientId));
        }

        BookingNeed Dress(BookingNeed need)
        {
            var patient = m.Persons.First(p => p.Id == need.PatientId);
            var clinic = Clinic(need.ClinicId);
            need.PatientName = patient.FullName;
            need.ClinicName = clinic.Name;
            need.ClinicAddress = clinic.Address;
            need.PersonelId = clinic.PersonelId;
            need.PersonelName = clinic.PersonelName;
            need.IsConsentSet = patient.IsConsentSet;
            need.IsHealthSchemeTooOld = patient.IsHealthSchemeTooOld;
            need.RequiresConfirmation = patient.RequiresConfirmation;
            return need;
        }

        ClinicData Clinic(int id) => m.Clinics.First(c => c.Id == id);

        public static void Place(Appointment a, ClinicData clinic)
        {
            a.ClinicId = clinic.Id;
            a.Clinic = clinic.Name;
            a.ClinicAddress = clinic.Address;
            a.PersonelId = clinic.PersonelId;
            a.PersonelName = clinic.PersonelName;
        }

        /// <summary>
        /// The clinic's opening hours on the Danish day, cut into slots of the length, less past
        /// times, booked times and days beyond the booking limit.
        /// </summary>
        List<Appointment> Slots(ClinicData clinic, DateTime day, int minutes, Person patient, string description, string code)
        {
            var slots = new List<Appointment>();
            day = day.Date;
            if (day > DanishToday.AddDays(m.LimitTimeSlotDays) || !clinic.OpeningHours.TryGetValue(day.DayOfWeek.ToString(), out var hours))
            {
                return slots;
            }
            var span = hours.Split('-');
            for (var start = day + TimeSpan.Parse(span[0]); start.AddMinutes(minutes) <= day + TimeSpan.Parse(span[1]); start = start.AddMinutes(minutes))
            {
                var slot = new Appointment { PersonId = patient.Id, PatientName = patient.FullName, Start = ToUtc(start), End = ToUtc(start).AddMinutes(minutes), MeetingDescription = description, MeetingCode = code };
                if (slot.Start > DateTime.UtcNow && !m.Appointments.Any(a => a.ClinicId == clinic.Id && a.Start < slot.End && slot.Start < a.End))
                {
                    Place(slot, clinic);
                    slots.Add(slot);
                }
            }
            return slots;
        }

        bool IsFree(ClinicData clinic, DateTime danishStart, int minutes) =>
            Slots(clinic, danishStart, minutes, Me, null, null).Any(s => s.Start == ToUtc(danishStart));

        public object TimeSlots(int patientId, int clinicId, DateTime start, DateTime end, int bookingNeedId)
        {
            var patient = Visible(patientId);
            var need = m.BookingNeeds.First(n => n.Id == bookingNeedId && n.PatientId == patientId);
            var slots = new List<Appointment>();
            for (var day = start.Date; day <= end.Date; day = day.AddDays(1))
            {
                slots.AddRange(Slots(Clinic(clinicId), day, need.LengthInMinutes, patient, need.Description, need.BookingNeedTypeId.ToString()));
            }
            return slots;
        }

        AppointmentData Mine(int appointmentId)
        {
            var a = m.Appointments.First(x => x.Id == appointmentId);
            Visible(a.PersonId);
            return Dress(a);
        }

        public object EditTimeSlots(int appointmentId, DateTime date)
        {
            var a = Mine(appointmentId);
            var slots = Slots(Clinic(a.ClinicId), date, a.LengthInMinutes, Visible(a.PersonId), a.MeetingDescription, a.MeetingCode);
            slots.ForEach(s => s.MaxMoveExceeded = a.MaxMoveExceeded);
            return slots;
        }

        void Book(Person patient, ClinicData clinic, DateTime danishStart, int minutes, string description, string code, string comment, int needId)
        {
            var a = new AppointmentData
            {
                Id = m.Appointments.Select(x => x.Id).DefaultIfEmpty().Max() + 1, PersonId = patient.Id, Start = ToUtc(danishStart),
                End = ToUtc(danishStart).AddMinutes(minutes), MeetingDescription = description, MeetingCode = code, Comment = comment,
                Editable = true, NeedId = needId
            };
            Place(a, clinic);
            m.Appointments.Add(a);
        }

        public string AppointmentCreate(BookingRequest r)
        {
            var patient = Visible(r.PatientId);
            var need = m.BookingNeeds.First(n => n.Id == r.NeedId && n.PatientId == r.PatientId);
            if (!account.AccessFlags.HasFlag(AccessLevel.CreateAppointment)) return "Du har ikke adgang til at booke tider.";
            if (need.HasAppointment) return "Der er allerede booket en tid til dette behov.";
            if (!IsFree(Clinic(need.ClinicId), r.Date, need.LengthInMinutes)) return "Tiden er ikke længere ledig.";
            Book(patient, Clinic(need.ClinicId), r.Date, need.LengthInMinutes, need.Description, need.BookingNeedTypeId.ToString(), r.Comment, need.Id);
            need.HasAppointment = true;
            return Success;
        }

        public string AppointmentEdit(BookingRequest r)
        {
            var a = Mine(r.AppointmentId);
            if (!account.AccessFlags.HasFlag(AccessLevel.MoveAppointment)) return "Du har ikke adgang til at flytte tider.";
            if (!a.Editable) return "Tiden kan ikke ændres.";
            if (a.MaxMoveExceeded) return "Tiden er flyttet det højeste antal gange.";
            var minutes = a.LengthInMinutes;
            if (!IsFree(Clinic(a.ClinicId), r.Date, minutes)) return "Tiden er ikke længere ledig.";
            a.Start = ToUtc(r.Date);
            a.End = a.Start.AddMinutes(minutes);
            a.MoveCount++;
            a.Comment = string.IsNullOrWhiteSpace(r.Comment) ? a.Comment : (a.Comment + " " + r.Comment).Trim();
            return Success;
        }

        public string AppointmentCancel(BookingRequest r)
        {
            var a = Mine(r.AppointmentId);
            if (!account.AccessFlags.HasFlag(AccessLevel.CancelAppointment) || m.DisableCancelAppointment) return "Du har ikke adgang til at aflyse tider.";
            if (!a.Editable) return "Tiden kan ikke aflyses.";
            m.Appointments.Remove(a);
            m.BookingNeeds.Where(n => n.Id == a.NeedId).ToList().ForEach(n => n.HasAppointment = false);
            return Success;
        }

        /// <summary>The account and the family members it may book for.</summary>
        public object EmergencyAppointmentPatients(int userId) =>
            Family(userId, false).Where(p => p == Me || MyRelations.Any(r => r.FamilyMemberId == p.Id && r.BorgerBookingAccess)).ToList();

        Person EmergencyPatient(int patientId) =>
            ((List<Person>)EmergencyAppointmentPatients(Me.Id)).FirstOrDefault(p => p.Id == patientId) ?? throw new UnauthorizedAccessException();

        public object EmergencyTimeSlots(int patientId, DateTime date)
        {
            var patient = EmergencyPatient(patientId);
            var e = m.EmergencyAppointment;
            return Slots(Clinic(patient.DefaultClinicId), date, e.LengthInMinutes, patient, e.MeetingDescription, e.MeetingCode);
        }

        public string EmergencyAppointmentCreate(BookingRequest r)
        {
            var patient = EmergencyPatient(r.PatientId);
            var e = m.EmergencyAppointment;
            if (!m.ShowEmergencyAppointments || !account.AccessFlags.HasFlag(AccessLevel.CreateEmergencyAppointment)) return "Du har ikke adgang til at booke ekstra tider.";
            if (!IsFree(Clinic(patient.DefaultClinicId), r.Date, e.LengthInMinutes)) return "Tiden er ikke længere ledig.";
            Book(patient, Clinic(patient.DefaultClinicId), r.Date, e.LengthInMinutes, e.MeetingDescription, e.MeetingCode, r.Comment, 0);
            return Success;
        }

        public object HealthSchemes(int userId) =>
            account.AccessFlags.HasFlag(AccessLevel.HealthScheme) ? Family(userId, false) : new List<Person>();

        public object AllowAccessToJournalDocumentsAndHealthScheme(int userId, int personId)
        {
            Visible(userId);
            return personId == Me.Id || MyRelations.Any(r => r.FamilyMemberId == personId && r.AllowAccessToJournalAndDocuments);
        }

        public string HealthScheme(Person sent)
        {
            var person = Visible(sent.Id);
            if (person.RequiresDoctorsName && string.IsNullOrWhiteSpace(sent.HealthScheme?.DoctorsName)) return "Lægens navn skal være udfyldt.";
            person.HealthScheme.DoctorsName = sent.HealthScheme.DoctorsName;
            person.HealthScheme.DoctorsTelephone = sent.HealthScheme.DoctorsTelephone?.ToString();
            person.HealthScheme.DoctorsComments = sent.HealthScheme.DoctorsComments?.ToString();
            foreach (var answer in sent.HealthSchemeQuestions ?? new List<HealthSchemeQuestion>())
            {
                var question = person.HealthSchemeQuestions.First(q => q.Id == answer.Id);
                question.Answer = answer.Answer;
                question.Note = answer.Note;
                question.Medication = answer.Medication;
                question.Confidential = answer.Confidential;
            }
            person.HealthScheme.RequiresConfirmation = person.RequiresConfirmation = person.IsHealthSchemeTooOld = false;
            return Success;
        }

        public object JournalEntries(int personId)
        {
            Visible(personId, true);
            return m.JournalEntries.Where(j => j.PersonId == personId).OrderByDescending(j => j.Created).ToList();
        }

        public object Messages(int personId)
        {
            Visible(personId, true);
            return m.Messages.Where(x => x.PatientId == personId).OrderByDescending(x => x.Date).ToList();
        }

        MessageData Message(int messageId)
        {
            var message = m.Messages.First(x => x.Id == messageId);
            Visible(message.PatientId, true);
            return message;
        }

        public string MessageRead(MessageRequest r)
        {
            Message(r.MessageId).Read = true;
            return Success;
        }

        public object MessageAttachment(int messageId)
        {
            var message = Message(messageId);
            return new { message.AttachmentName, Content = Encoding.UTF8.GetBytes(message.AttachmentText ?? throw new InvalidOperationException()) };
        }

        public string Profile(Person sent)
        {
            var person = Visible(sent.Id);
            if (m.MobileAppSettings?.SMSValidationRequired == true && sent.Mobile != person.Mobile) return "Mobilnummeret skal bekræftes med en SMS-kode.";
            if (m.MobileAppSettings?.EmailRequired == true && string.IsNullOrWhiteSpace(sent.Email)) return "E-mail skal være udfyldt.";
            person.Mobile = sent.Mobile;
            person.Email = sent.Email;
            person.NotifyByEmailWhenTimeChanged = sent.NotifyByEmailWhenTimeChanged;
            person.NotifyByEmailWhenNewReminder = sent.NotifyByEmailWhenNewReminder;
            person.NotifyBySMSWhenTimeChanged = sent.NotifyBySMSWhenTimeChanged;
            person.NotifyBySMSWhenNewReminder = sent.NotifyBySMSWhenNewReminder;
            person.NotifyByDigitalPost = sent.NotifyByDigitalPost;
            person.NotifyByNemSMS = sent.NotifyByNemSMS;
            person.EmailChoice = sent.EmailChoice;
            person.AddressProtection = sent.AddressProtection;
            person.NotificationIgnoreAddressProtection = sent.NotificationIgnoreAddressProtection;
            if (sent.ConsentForParentChildRelation != GenereltSamtykkeValgMuligheder.IkkeValgt)
            {
                person.ConsentForParentChildRelation = sent.ConsentForParentChildRelation;
                person.IsConsentSet = true;
            }
            // A young person's own profile decides whether those with custody see the journal and documents:
            // his relation to each of them and theirs to him.
            if (person == Me && person.IsAge15OrAboveAndUnder18)
            {
                foreach (var sentRelation in sent.FamilyRelations ?? new List<PersonFamilyRelation>())
                {
                    foreach (var relation in m.Persons.SelectMany(p => p.FamilyRelations ?? new List<PersonFamilyRelation>()).Where(r =>
                        r.RelatedToId == person.Id && r.Id == sentRelation.Id || r.RelatedToId == sentRelation.FamilyMemberId && r.FamilyMemberId == person.Id))
                    {
                        relation.AllowAccessToJournalAndDocuments = sentRelation.AllowAccessToJournalAndDocuments;
                    }
                }
            }
            return Success;
        }

        public string SmsCode(SmsRequest r)
        {
            var person = Visible(r.PersonId);
            var minLength = Math.Max(1, m.MobileAppSettings?.MobileNumberMinLength ?? 0);
            if ((r.Mobile ?? "").Count(char.IsDigit) < minLength) return $"Mobilnummeret skal have mindst {minLength} cifre.";
            var code = Random.Shared.Next(1000, 10000).ToString();
            state.SmsCodes[(m.MunicipalityCode, person.Id, r.Mobile)] = state.LastSmsCode = code;
            Console.WriteLine($"SMS to {r.Mobile}: code {code}");
            return Success;
        }

        public object SmsCodeValidation(SmsRequest r)
        {
            var person = Visible(r.PersonId);
            if (!state.SmsCodes.TryGetValue((m.MunicipalityCode, person.Id, r.Mobile), out var code) || code != r.Code)
            {
                return false;
            }
            state.SmsCodes.Remove((m.MunicipalityCode, person.Id, r.Mobile));
            person.Mobile = r.Mobile;
            person.MobileNumberValidated = true;
            return true;
        }
    }
}
