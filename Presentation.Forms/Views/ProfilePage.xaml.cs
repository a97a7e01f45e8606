/*
 * Shows the profile page and rebuilds its toolbar on each refresh, adding a Save item when the
 * profile view model allows it. Save asks for confirmation first.
 */
namespace Presentation.Forms.Views
{
	using Presentation.Forms.DependencyServices;
	using Presentation.Forms.Resources;
	using Presentation.Forms.ViewModels;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfilePage : ContentPageBase
	{
		public ProfilePage(ProfileViewModel viewModel, IExceptionHandler exceptionHandler) : base(viewModel, exceptionHandler)
		{
			this.InitializeComponent();
		}

		public ProfileViewModel ProfileViewModel => this.ViewModel as ProfileViewModel;

		protected override void OnRefreshToolbar()
		{
			base.OnRefreshToolbar();

			this.RefreshToolbarItems();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			Title = "Profil";
		}
		
		private void RefreshToolbarItems()
		{
			// Clearing first keeps repeated refreshes from stacking duplicate Save items.
			this.ToolbarItems.Clear();

			// The "as" cast yields null when the view model is another type, so no item is added
			// then.
			if (ProfileViewModel != null && ProfileViewModel.ShowJournalAndMessages)
			{
				this.ToolbarItems.Add(new ToolbarItem(AppResources.Common_Save_ButtonText, string.Empty, async () =>
				{
					var result = await this.DisplayAlert("Gem", "Vil du gemme dine ændringer?", AppResources.Common_Confirm_ButtonText, AppResources.Common_Cancel_ButtonText);

					// Cancelling leaves the changes unsaved.
					if (result)
					{
						ProfileViewModel.SaveSelectedProfileCommand.Execute(null);
					}
				}));	
			}
		}
	}
}
