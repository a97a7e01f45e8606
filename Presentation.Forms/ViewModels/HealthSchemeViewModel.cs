using PropertyChanged;

namespace Presentation.Forms.ViewModels
{
    /// <summary>
    /// The doctor's part of a person's health scheme. DoctorsComments and DoctorsTelephone are
    /// object, as in HealthScheme.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class HealthSchemeViewModel
    {
        public long Id { get; set; }

        public object DoctorsComments { get; set; }

        public string DoctorsName { get; set; }

        public object DoctorsTelephone { get; set; }

        public bool RequiresConfirmation { get; set; }
    }
}
