/*
 * Shows one journal entry by binding the page's XAML to the view model passed to its constructor,
 * and records the current UTC time in that model's ReadTime whenever the page appears.
 */
using System;
using Presentation.Forms.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Presentation.Forms.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalEntryDetailsPage : ContentPage
    {
        readonly JournalEntryViewModel viewModel;

        public JournalEntryDetailsPage(JournalEntryViewModel entry)
		{
            InitializeComponent();
            viewModel = entry;
            BindingContext = ViewModel;
		}

       public JournalEntryViewModel ViewModel => viewModel;
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // OnAppearing runs each time the page becomes visible, so ReadTime is overwritten on
            // every showing, not only the first.
            ViewModel.ReadTime = DateTime.UtcNow;
        }
	}
}
