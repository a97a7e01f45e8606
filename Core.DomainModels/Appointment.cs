/*
 * Holds one booked appointment for a person, with its time span, meeting texts, patient, clinic
 * and care provider, plus flags for whether it may be edited or moved. Only the length is
 * computed; every other member is a plain settable property.
 */
using System;

namespace Core.DomainModels
{
    public class Appointment
    {
        public int Id { get; set; }
        public int PersonId { get; set; }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        /// <summary>
        /// The length is End minus Start, truncated toward zero by the int cast. For example, 09:00
        /// to 09:45:30 gives 45. If End is before Start, the length is negative.
        /// </summary>
        public int LengthInMinutes
        {
            get { return (int)(End - Start).TotalMinutes; }
        }

        public bool IsAllDay { get; set; }

        public string Comment { get; set; }

        public string MeetingDescription { get; set; }

        public string MeetingCode { get; set; }

        public string MeetingCodeDescription { get; set; }

        #region Patient

        public string PatientName { get; set; }
        #endregion

        #region Clinic

        public string Clinic { get; set; }
        public string ClinicAddress { get; set; }
        public int ClinicId { get; set; }
        #endregion

        #region Care provider

        public int PersonelId { get; set; }
        public string PersonelName { get; set; }
        #endregion

        public bool Editable { get; set; }

        public bool MaxMoveExceeded { get; set; }
    }
}
