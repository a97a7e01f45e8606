/*
 * Binds the page to the given messages view model and, when a list item is tapped, pushes a
 * details page for that message along with the view model's patient id.
 */
using Xamarin.Forms;

using Presentation.Forms.ViewModels;



namespace Presentation.Forms.Views
{
	public partial class MessagesListPage : ContentPage
	{
		readonly MessagesViewModel viewModel;


		public MessagesListPage(MessagesViewModel messages)
		{
			InitializeComponent();

			this.viewModel = messages;
			this.BindingContext = ViewModel;
		}


		public MessagesViewModel ViewModel
		{ 
			get
			{
				return viewModel;
			}
		}


		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Clearing the selection each time the page appears keeps the row from staying
			// highlighted after returning from details.
			this.messagesListView.SelectedItem = null;
		}


		void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			var messageSelected = e.Item as MessageViewModel;
			if (messageSelected == null) return;

			var patientId = viewModel.Patient.Id;
			this.Navigation.PushAsync(new MessageDetailsPage(messageSelected, patientId));
		}
	}
}
