/*
 * Carries a department's name and address (street and city) as plain settable properties, with no
 * behaviour beyond an empty constructor.
 */
using System.ComponentModel;

using Core.DomainModels;

namespace Presentation.Forms.ViewModels
{
    public class DepartmentViewModel : IViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public string Street { get; set; }

        public string City { get; set; }

        public DepartmentViewModel()
        {

        }
    }
}
