using System.Linq;
using Presentation.Forms.Resources;
using Presentation.Forms.ViewModels;
using Presentation.Forms.Views;
using Xamarin.Forms;

namespace BookTand.Tests.Harness
{
    /// <summary>User actions of the profile and contact tests: registering as a new user, the menu, a check box.</summary>
    public sealed partial class AppDriver
    {
        /// <summary>Registers on the login page, as a new user does, and waits for the front page.</summary>
        public void LogIn(string municipality, string cprNumber, string password, string activationCode)
        {
            WaitForPage<LoginPage>();
            Tap(FindButton(AppResources.Loginpage_Register_ButtonText));
            WaitForPage<RegisterPage>();
            var picker = Find<Picker>();
            WaitUntil(() => picker.Items.Contains(municipality), municipality);
            Pick(picker, municipality);
            Type(Find<Entry>(e => e.Placeholder == AppResources.Common_User_Placeholder), cprNumber);
            Type(Find<Entry>(e => e.Placeholder == AppResources.Common_Password_Placeholder), password);
            Type(Find<Entry>(e => e.Placeholder == AppResources.Common_ActivationCode_Placeholder), activationCode);
            Toggle(Find<Switch>());
            Tap(FindButton(AppResources.LoginPage_Login_ButtonText));
            WaitForPage<FrontPage>();
        }

        /// <summary>Picks the entry of that title in the main page's menu.</summary>
        public void OpenMenu(string title)
        {
            var menu = OnMainThread(() => ((MasterPage)((FlyoutPage)Application.Current.MainPage).Flyout).MenuListView);
            TapRow(menu, Rows(menu).Single(item => ((MasterPageItemViewModel)item).Title == title));
        }

        public void Check(CheckBox box)
        {
            Touch(() => ((IElementController)box).SetValueFromRenderer(CheckBox.IsCheckedProperty, true));
        }
    }
}
