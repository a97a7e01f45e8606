/*
 * Holds a message or notice for a person: its kind, subject, text, date, read state, and an
 * optional named document with its type. Both enums start with None, which is zero, so a new
 * Reminder has ReminderType.None and DocumentType.None until they are set.
 */
using System;

namespace Core.DomainModels
{
    public enum ReminderType
    {
        None,
        HealthScheme,
        Reminder,
        BookingNeed,
        Continuation,
        Document,
        TopLevel,
        Consent,
        Message,
        MessageReplay,
        Appointment,
        Journal,
        Profile,
        ProfileConsent,
        Default
    }

    public enum DocumentType
    {
        None,
        Document,
        Word,
        Pdf
    }

    /// <summary>
    /// Plain data; the Read flag is only stored, and nothing here changes it.
    /// </summary>
    public class Reminder
    {
        public int Id { get; set; }
        public ReminderType ReminderType { get; set; }
        public string Subject { get; set; }
        public string Message { get; set; }
        public DateTime Date { get; set; }
        public bool Read { get; set; }
        public string DocumentName { get; set; }
        public DocumentType DocumentType { get; set; }
        /// <summary>
        /// NativeId is a separate integer from Id and is not derived from it.
        /// </summary>
        public int NativeId { get; set; }
    }
}
