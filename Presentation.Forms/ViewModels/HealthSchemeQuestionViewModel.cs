using PropertyChanged;

namespace Presentation.Forms.ViewModels
{
    /// <summary>
    /// One question of a health scheme with the person's answer. Answer is null while unanswered.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class HealthSchemeQuestionViewModel
    {
        public long Id { get; set; }

        public string Text { get; set; }

        public long Priority { get; set; }

        public bool Active { get; set; }

        public bool? Answer { get; set; }

        public string Note { get; set; }

        public string Medication { get; set; }

        public bool Confidential { get; set; }

        /// <summary>
        /// Whether the person may mark the answer confidential.
        /// </summary>
        public bool IsConfidentialVisible { get; set; }
    }
}
