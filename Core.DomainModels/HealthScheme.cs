namespace Core.DomainModels
{
    /// <summary>
    /// The doctor's telephone and comments are typed as object, so they can hold any value,
    /// including null.
    /// </summary>
    public class HealthScheme
    {
        public long Id { get; set; }

        public string DoctorsName { get; set; }

        public object DoctorsTelephone { get; set; }

        public object DoctorsComments { get; set; }

        /// <summary>
        /// Må kun kunne ændres fra "true" til "false" af patienten/borgeren
        /// </summary>
        public bool RequiresConfirmation { get; set; }
    }
}
