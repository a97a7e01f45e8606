/*
 * Describes one booking need of a patient: the date it was calculated for, the clinic and care
 * provider it belongs to, its type and length, and flags for consent, health-scheme age and
 * confirmation. It is a plain data holder with no logic.
 */
using System;

namespace Core.DomainModels
{
    public class BookingNeed
    {
        public int Id { get; set; }
        public int NeedId { get; set; }
        public bool HasAppointment { get; set; }

        /// <summary>
        /// The flag is only stored here; nothing in this class sets it or acts on it.
        /// </summary>
        public bool IsRestrictedByCallChildRule { get; set; }

        /// <summary>
        /// This is the only date on a need, and it has no end time.
        /// </summary>
        public DateTime CalculatedNeedDate { get; set; }

        #region Patient

        public int PatientId { get; set; }
        public string PatientName { get; set; }
        #endregion

        #region Clinic

        public string ClinicName { get; set; }
        public int ClinicId { get; set; }
        public string ClinicAddress { get; set; }
        #endregion

        #region Care provider

        public string PersonelName { get; set; }
        public int PersonelId { get; set; }
        #endregion

        public int BookingNeedTypeId { get; set; }

        /// <summary>
        /// Unlike Appointment, the length is stored directly rather than derived, because a need
        /// has no start and end to compute it from.
        /// </summary>
        public int LengthInMinutes { get; set; }

        public bool ShowBookingsOnWeb { get; set; }

        public string Description { get; set; }
        public string FriendlyDescription { get; set; }

        /// <summary>
        /// Der skal indhentes samtykke
        /// </summary>
        public bool ConsentNeed { get; set; }

        /// <summary>
        /// Der er samtykket
        /// </summary>
        public bool IsConsentSet { get; set; }

        public bool IsHealthSchemeTooOld { get; set; }

        /// <summary>
        /// Person carries the same pair of flags, ShowConsentInfoOnBookingConfirmation and
        /// RequiresConfirmation.
        /// </summary>
        public bool ShowConsentInfoOnBookingConfirmation { get; set; }

        public bool RequiresConfirmation { get; set; }
    }
}
