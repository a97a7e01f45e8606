/*
 * Holds a reminder's id, message and type for forms binding, and exposes a PropertyChanged event
 * for change listeners.
 */
using PropertyChanged;
using System.ComponentModel;
using Core.DomainModels;

namespace Presentation.Forms
{
    public class ReminderViewModel : INotifyPropertyChanged
    {
        public int Id { get; set; }
        public string Message { get; set; }

        public ReminderType ReminderType { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
