/*
 * Chooses the list cell for each item by its ReminderType. The constructor builds seven
 * DataTemplates, one per cell type. OnSelectTemplate then compares the item's ReminderType against
 * each type in turn and returns the matching template.
 */
using Core.DomainModels;
using Presentation.Forms.Views.CustomCells;
using Xamarin.Forms;

namespace Presentation.Forms.ViewModels.DataTemplateSelectors
{
    /// <summary>
    /// Picks a list cell for each ReminderType. Each DataTemplate is created once and the same
    /// instance is returned every time, which Xamarin.Forms requires for cell reuse on Android.
    /// </summary>
    public class ReminderTypeDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each template is get-only, so it stays fixed once the constructor has run.
        /// </summary>
        public DataTemplate ReminderDataTemplate { get; }
        public DataTemplate DocumentDataTemplate { get; }
        public DataTemplate BookingNeedDataTemplate { get; }
        public DataTemplate ContinuationDataTemplate { get; }
        public DataTemplate HealthSchemeDataTemplate { get; }
        public DataTemplate TopLevelDataTemplate { get; }
        public DataTemplate ConsentDataTemplate { get; }

        public ReminderTypeDataTemplateSelector()
        {
            this.ReminderDataTemplate = new DataTemplate(typeof(ReminderViewCell));
            this.DocumentDataTemplate = new DataTemplate(typeof(DocumentViewCell));
            this.BookingNeedDataTemplate = new DataTemplate(typeof(BookingNeedViewCell));
            this.ContinuationDataTemplate = new DataTemplate(typeof(ContinuationViewCell));
            this.HealthSchemeDataTemplate = new DataTemplate(typeof(HealthSchemeViewCell));
            this.TopLevelDataTemplate = new DataTemplate(typeof(TopLevelViewCell));
            this.ConsentDataTemplate = new DataTemplate(typeof(ConsentViewCell));
        }

        /// <summary>
        /// Xamarin.Forms calls this for each item; the container argument is not used here.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The as-cast gives null for a null item or any other type, so no cast exception is
            // thrown.
            var reminder = item as ReminderViewModel;
            // Items that are not a ReminderViewModel get no template.
            if (reminder == null)
            {
                return null;
            }

            // The checks run top to bottom and stop at the first match. For example, an item whose
            // ReminderType is Continuation fails the first three checks and gets
            // ContinuationDataTemplate.
            if (reminder.ReminderType == ReminderType.Reminder)
            {
                return ReminderDataTemplate;
            }

            if (reminder.ReminderType == ReminderType.Document)
            {
                return DocumentDataTemplate;
            }

            if (reminder.ReminderType == ReminderType.BookingNeed)
            {
                return BookingNeedDataTemplate;
            }

            if (reminder.ReminderType == ReminderType.Continuation)
            {
                return ContinuationDataTemplate;
            }

            if (reminder.ReminderType == ReminderType.HealthScheme)
            {
                return HealthSchemeDataTemplate;
            }

            if (reminder.ReminderType == ReminderType.TopLevel)
            {
                return TopLevelDataTemplate;
            }

            // Consent is the last explicit case, so any other ReminderType value fails all seven
            // checks.
            if (reminder.ReminderType == ReminderType.Consent)
            {
                return ConsentDataTemplate;
            }

            // Unmatched types fall back to the plain reminder cell.
            return ReminderDataTemplate;
        }
    }
}
