using System.Linq;
using Presentation.Forms.Resources;
using Presentation.Forms.ViewModels;
using Presentation.Forms.Views;
using Xamarin.Forms;

namespace BookTand.Tests.Harness
{
    public sealed partial class AppDriver
    {
        /// <summary>
        /// Logs a new user in as the README's start shows it: from the login page through registration (the
        /// activation code is typed there, the fingerprint authenticates), on to the front page. With
        /// confirmDialogs, each dialog the login opens on the way (such as a failed fingerprint's) is confirmed.
        /// </summary>
        public void LogInAsNewUser(string municipality, string cprNumber, string password, string activationCode, bool confirmDialogs = false)
        {
            OpenRegisterPage();
            Pick(Find<Picker>(), municipality);
            var entries = OnMainThread(() => CurrentPage.Descendants().OfType<Entry>().ToList());
            Type(entries[0], cprNumber);
            Type(entries[1], password);
            Type(entries[2], activationCode);
            Toggle(Find<Switch>());
            Tap(FindButton(AppResources.LoginPage_Login_ButtonText));
            while (confirmDialogs && !(CurrentPage is FrontPage))
            {
                Answer(AppResources.Common_Confirm_ButtonText);
            }

            WaitForPage<FrontPage>();
        }

        /// <summary>Taps register on the login page; gives the register page once its municipalities are loaded.</summary>
        public RegisterPage OpenRegisterPage()
        {
            WaitForPage<LoginPage>();
            Tap(FindButton(AppResources.Loginpage_Register_ButtonText));
            var register = WaitForPage<RegisterPage>();
            var picker = Find<Picker>();
            WaitUntil(() => picker.Items.Count > 0, "the municipalities");
            return register;
        }

        /// <summary>Picks the entry of the main page's menu with that title; its page opens in the detail.</summary>
        public T OpenFromMenu<T>(string title) where T : Page
        {
            var menu = OnMainThread(() => ((FlyoutPage)Xamarin.Forms.Application.Current.MainPage).Flyout.Descendants().OfType<ListView>().Single());
            TapRow(menu, Rows(menu).Cast<MasterPageItemViewModel>().Single(item => item.Title == title));
            return WaitForPage<T>();
        }

        /// <summary>Whether the view and every layout around it are visible.</summary>
        public bool Shows(VisualElement view) => OnMainThread(() =>
        {
            for (Element element = view; element is VisualElement visual; element = element.Parent)
            {
                if (!visual.IsVisible)
                {
                    return false;
                }
            }

            return true;
        });
    }
}
