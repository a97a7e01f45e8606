/*
 * Declares a front page base whose generic page type argument is RemindersViewModel.
 */
#region

using Presentation.Forms.ViewModels;

#endregion

namespace Presentation.Forms.Views
{
    public class FrontPageBase : GenericPage<RemindersViewModel>
    {
        public FrontPageBase()
        {
        }
    }
}
