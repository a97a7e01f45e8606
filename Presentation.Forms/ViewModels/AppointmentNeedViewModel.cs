/*
 * Holds one booking need as a bindable row, and the PropertyChanged weaver adds change
 * notification to its auto-properties.
 */
using PropertyChanged;

namespace Presentation.Forms.ViewModels
{
    [AddINotifyPropertyChangedInterface]
    public class AppointmentNeedViewModel : IViewModel
    {
        public int Id { get; set; }

        public int NeedId { get; set; }

        public string Description { get; set; }

        public int PatientId { get; set; }

        public string PatientName { get; set; }

        public string ClinicName { get; set; }

        public int PersonelId { get; set; }

        public string PersonelName { get; set; }

        public bool IsConsentSet { get; set; } = false;

        /// <summary>
        /// These four defaults stay in effect when the list mapper copies only the basic fields.
        /// </summary>
        public bool IsHealthSchemeTooOld { get; set; } = true;

        public bool ShowConsentInfoOnBookingConfirmation { get; set; } = false;

        public bool RequiresConfirmation { get; set; } = false;
    }
}
