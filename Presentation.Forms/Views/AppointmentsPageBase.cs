/*
 * Closes the generic page base over AppointmentsViewModel, giving a non-generic page class.
 */
using Presentation.Forms.ViewModels;

namespace Presentation.Forms.Views
{
    public class AppointmentsPageBase : GenericPage<AppointmentsViewModel>
    {
        public AppointmentsPageBase() : base() { }
    }
}
