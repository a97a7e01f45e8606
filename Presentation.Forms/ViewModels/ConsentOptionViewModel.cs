/*
 * Represents one selectable consent choice with an Id, a Key and a display Name.
 */
using System.ComponentModel;

namespace Presentation.Forms.ViewModels
{
    public class ConsentOptionViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }

        public string Name { get; set; }

        public int Key { get; set; }

        public ConsentOptionViewModel()
        {
        }

        /// <summary>
        /// Returns Name, so controls that render the object as text show its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
