/*
 * Closes GenericPage over PatientsViewModel as a non-generic page type.
 */
using Presentation.Forms.ViewModels;

namespace Presentation.Forms.Views
{
    public class JournalPageBase : GenericPage<PatientsViewModel>
    {
        public JournalPageBase() : base()
        {
        }
    }
}
