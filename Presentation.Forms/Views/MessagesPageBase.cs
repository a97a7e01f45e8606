/*
 * Empty page base that fixes GenericPage's view model type to PatientsViewModel.
 */
using Presentation.Forms.ViewModels;



namespace Presentation.Forms.Views
{
    public class MessagesPageBase : GenericPage<PatientsViewModel>
    {
        public MessagesPageBase() : base()
        { }
    }
}
