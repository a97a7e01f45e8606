using System;

namespace Infrastructure.DataAccess.Models
{
    /// <summary>
    /// A message to a patient. AttachmentName is null when there is no attachment.
    /// </summary>
    public class Message
    {
        public int Id { get; set; }
        public int PatientId { get; set; }
        public string Subject { get; set; }
        public string Text { get; set; }
        public string DocumentNote { get; set; }
        public DateTime Date { get; set; }
        public bool Read { get; set; }
        public string AttachmentName { get; set; }
    }
}
