/*
 * Each call works out the visible page afresh through CurrentPage and then uses that page's
 * DisplayAlert or DisplayActionSheet. A null button text falls back to the app's resource strings.
 */
using System.Linq;
using System.Threading.Tasks;
using Presentation.Forms.Resources;
using Shared.Extensions;
using Xamarin.Forms;

namespace Presentation.Forms.DependencyServices
{
    /// <summary>
    /// Shows the dialogs on the page the user sees: the top of the modal stack, else the main page,
    /// going into a master-detail page's detail and a navigation page's current page.
    /// </summary>
    public class DialogService : IDialogService
    {
        public DialogService(App app)
        {
            app.ThrowIfParameterIsNull(nameof(app));
            App = app;
        }

        private App App { get; }

        private Page CurrentPage
        {
            get
            {
                // The last modal is the topmost one. With no modals, LastOrDefault gives null and
                // the main page is used.
                var page = App.MainPage.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
                if (page is MasterDetailPage masterDetailPage)
                {
                    // The checks run in this order so that a master-detail whose detail is a
                    // navigation page resolves to that navigation page's current page. A
                    // master-detail inside a navigation page is not unwrapped further.
                    page = masterDetailPage.Detail;
                }

                if (page is NavigationPage navigationPage)
                {
                    page = navigationPage.CurrentPage;
                }

                return page;
            }
        }

        public Task ShowMessageAsync(string message, string title = null, string positiveText = null)
        {
            return CurrentPage.DisplayAlert(title, message, positiveText ?? AppResources.DialogService_PromptDialog_DefaultPositiveText);
        }

        public Task<bool> ShowPromptAsync(string message, string title = null, string positiveText = null, string negativeText = null)
        {
            // With two buttons, DisplayAlert gives true for the positive button and false for the
            // negative one.
            return CurrentPage.DisplayAlert(
                title,
                message,
                positiveText ?? AppResources.DialogService_PromptDialog_DefaultPositiveText,
                negativeText ?? AppResources.DialogService_PromptDialog_DefaultNegativeText);
        }

        public Task<string> ShowActionSheetAsync(string title, string cancel, string destruction, params string[] buttons)
        {
            return CurrentPage.DisplayActionSheet(title, cancel, destruction, buttons);
        }
    }
}
