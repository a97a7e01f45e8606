/*
 * Holds a list of journal entry view models together with a Name. Changing Name raises
 * PropertyChanged. Adding or removing entries raises no notification, because the base list does
 * not report collection changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.Forms.ViewModels
{
    public class GroupedJournalEntryViewModel : List<JournalEntryViewModel>, INotifyPropertyChanged
    {
        private string _name;

        public string Name
        {
            get => this._name;
            set
            {
                // The comparison is ordinal. Assigning the same name, or null when the name is
                // already null, leaves the field untouched and raises no event.
                if (string.Equals(this._name, value, StringComparison.Ordinal))
                    return;

                this._name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
