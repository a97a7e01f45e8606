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
    /// The persons the user may see messages and journal entries of, for the messages and journal
    /// pages. RefreshCommand reloads them.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class PatientsViewModel : Refreshable, IViewModel
    {
        public PatientsViewModel()
        {
            UserSession = Resolver.Resolve<ITK2UserSession>();
            Repository = Resolver.Resolve<ITK2Repository>();
            RefreshCommand = new Command(InitializeData);
            InitializeData();
        }

        public NotifyTaskCompletion<List<PersonViewModel>> Patients { get; private set; }

        public bool ShowJournalAndMessages => UserSession.ShowJournalAndMessages;

        private ITK2UserSession UserSession { get; }
        private ITK2Repository Repository { get; }

        private void InitializeData()
        {
            Patients = new NotifyTaskCompletion<List<PersonViewModel>>(LoadData());
        }

        private async Task<List<PersonViewModel>> LoadData()
        {
            var persons = await Repository.GetPatientsAsync(UserSession.UserId, true);

            // Id is kept as text, as the messages and journal calls take it.
            return persons.Select(person => new PersonViewModel
            {
                Id = person.Id.ToString(),
                Name = person.FullName
            }).ToList();
        }
    }
}
