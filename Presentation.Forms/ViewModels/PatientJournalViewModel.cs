using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.DomainServices;
using Presentation.Forms.DataFormatters;
using PropertyChanged;
using Xamarin.Forms;
using XLabs.Ioc;

namespace Presentation.Forms.ViewModels
{
    /// <summary>
    /// The journal entries of one person, grouped by year with the newest year and entry first.
    /// RefreshCommand reloads them.
    /// </summary>
    [AddINotifyPropertyChangedInterface]
    public class PatientJournalViewModel : Refreshable, IViewModel
    {
        public PatientJournalViewModel(PersonViewModel patient)
        {
            Repository = Resolver.Resolve<ITK2Repository>();
            DateTimeFormatter = Resolver.Resolve<IDateTimeFormatter>();
            Patient = patient;
            RefreshCommand = new Command(InitializeData);
            InitializeData();
        }

        public PersonViewModel Patient { get; }

        public NotifyTaskCompletion<List<GroupedJournalEntryViewModel>> GroupedEntries { get; private set; }

        private ITK2Repository Repository { get; }
        private IDateTimeFormatter DateTimeFormatter { get; }

        private void InitializeData()
        {
            GroupedEntries = new NotifyTaskCompletion<List<GroupedJournalEntryViewModel>>(LoadData());
        }

        private async Task<List<GroupedJournalEntryViewModel>> LoadData()
        {
            var entries = await Repository.GetJournalEntriesAsync(Patient.Id);

            // Sorting before grouping keeps the entries of each year newest first as well. The
            // backend gives UTC; the entries show, and are grouped by, Danish time.
            return entries
                .OrderByDescending(entry => entry.Created)
                .Select(entry => new JournalEntryViewModel
                {
                    Text = entry.Text,
                    StaffName = entry.StaffName,
                    StaffPosition = entry.StaffPosition,
                    Date = DateTimeFormatter.ConvertUtcToDanishTimeZone(entry.Created),
                    ReadTime = entry.ReadTime
                })
                .GroupBy(entry => entry.Year)
                .Select(group =>
                {
                    var result = new GroupedJournalEntryViewModel { Name = group.Key };
                    result.AddRange(group);
                    return result;
                })
                .ToList();
        }
    }
}
