namespace Presentation.Forms.ViewModels
{
    /// <summary>
    /// A patient who may get an extra (emergency) appointment, with the checks made before booking.
    /// </summary>
    public class EmergencyAppointmentPatientViewModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public bool RequiresConfirmation { get; set; }

        public bool IsHealthSchemeTooOld { get; set; }

        public bool IsConsentSet { get; set; }
    }
}
