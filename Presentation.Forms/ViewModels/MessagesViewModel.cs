/*
 * Loads one person's messages from the repository and turns each into a MessageViewModel for
 * binding. The constructor starts the first load, and RefreshCommand repeats it. Each load puts a
 * new NotifyTaskCompletion in Messages, and its state properties tell the page when the list is
 * ready or has failed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.DomainServices;
using PropertyChanged;
using Xamarin.Forms;
using XLabs.Ioc;

namespace Presentation.Forms.ViewModels
{
    /// <summary>
    /// The messages of one person, in the order the repository gives them (newest first).
    /// RefreshCommand reloads them.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class MessagesViewModel : Refreshable, IViewModel
    {
        public MessagesViewModel(PersonViewModel patient)
        {
            Repository = Resolver.Resolve<ITK2Repository>();
            Patient = patient;
            RefreshCommand = new Command(InitializeData);
            InitializeData();
        }

        public PersonViewModel Patient { get; }

        public NotifyTaskCompletion<List<MessageViewModel>> Messages { get; private set; }

        private ITK2Repository Repository { get; }

        private void InitializeData()
        {
            // Each load gets its own wrapper. An earlier load that finishes late changes only its
            // own wrapper, not the one Messages now holds.
            Messages = new NotifyTaskCompletion<List<MessageViewModel>>(LoadData());
        }

        private async Task<List<MessageViewModel>> LoadData()
        {
            var messages = await Repository.GetMessagesAsync(Patient.Id);
            return messages.Select(message => new MessageViewModel(message)).ToList();
        }
    }
}
