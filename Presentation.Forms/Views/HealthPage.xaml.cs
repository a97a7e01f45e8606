/*
 * Health-form page that rebuilds its toolbar on each refresh, showing a Save item only while the
 * view model is visible and asking the user to confirm before running the view model's save
 * command.
 */
using System;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Presentation.Forms.DependencyServices;
using Presentation.Forms.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HealthPage : ContentPageBase
    {
        public ViewModels.HealthViewModel HealthViewModel { get; }

        public HealthPage(ViewModels.HealthViewModel viewModel, IExceptionHandler exceptionHandler) : base(viewModel, exceptionHandler)
        {
            InitializeComponent();

            // The `as` cast gives null if the base holds a different view model type; the toolbar
            // then gets no Save item.
            HealthViewModel = ViewModel as ViewModels.HealthViewModel;
        }

        protected override void OnRefreshToolbar()
        {
            base.OnRefreshToolbar();

            RefreshToolbarItems();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Title = "Helbredsskema";
        }

        private void RefreshToolbarItems()
        {
            // Clearing first keeps repeated refreshes from stacking duplicate Save items.
            ToolbarItems.Clear();

            if (HealthViewModel != null && HealthViewModel.IsVisible)
            {
                ToolbarItems.Add(new ToolbarItem(AppResources.Common_Save_ButtonText, string.Empty, async () =>
                {
                    var answer = await DisplayAlert("Gem", "Vil du gemme dine ændringer?", AppResources.Common_Confirm_ButtonText, AppResources.Common_Cancel_ButtonText);

                    // Cancel returns false, so nothing is saved.
                    if (answer)
                    {
                        // CanExecute is not checked before executing.
                        HealthViewModel.SaveCommand.Execute(null);
                    }
                }));
            }
        }
    }
}
