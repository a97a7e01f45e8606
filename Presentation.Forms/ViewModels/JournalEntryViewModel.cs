/*
 * Holds one journal entry's text, staff details, date and read time for display, and derives
 * formatted strings from them. Each setter returns early when the value is unchanged. Otherwise it
 * stores the value and raises PropertyChanged for each computed property built from it, then for
 * itself, so bound views refresh derived text too. The date formatter is resolved once in the
 * constructor from the XLabs resolver.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Presentation.Forms.DataFormatters;
using Shared;
using XLabs.Ioc;
using Resolver = XLabs.Ioc.Resolver;

namespace Presentation.Forms.ViewModels
{
    public class JournalEntryViewModel : IViewModel, INotifyPropertyChanged
    {
        #region Services

        /// <summary>
        /// Used by DateString and ShortDateString on every read.
        /// </summary>
        private IDateTimeFormatter dateTimeFormatter;

        #endregion

        #region Instance variables

        private string _text;
        private string _staffName;
        private string _staffPosition;
        private DateTime _date;
        private DateTime? _readTime;

        #endregion

        public JournalEntryViewModel()
        {
            this.dateTimeFormatter = Resolver.Resolve<IDateTimeFormatter>();
        }

        /// <summary>
        /// Wraps Text in a styled HTML span; a null Text produces an empty span.
        /// </summary>
        public string ShortText => $"<span style='font-family: HelveticaNeue;font-size:18px;color:#7F7F81'>{Text}</span>";

        public string Text
        {
            get => this._text;
            set
            {
                if (string.Equals(this._text, value, StringComparison.Ordinal))
                    return;

                this._text = value;
                OnPropertyChanged(nameof(ShortText));
                OnPropertyChanged(nameof(Text));
            }
        }

        public string StaffName
        {
            get => this._staffName;
            set
            {
                if (string.Equals(this._staffName, value, StringComparison.Ordinal))
                    return;

                this._staffName = value;
                OnPropertyChanged(nameof(StaffNameAndPosition));
                OnPropertyChanged(nameof(StaffName));
            }
        }

        public string StaffPosition
        {
            get => this._staffPosition;
            set
            {
                if (string.Equals(this._staffPosition, value, StringComparison.Ordinal))
                    return;

                this._staffPosition = value;
                OnPropertyChanged(nameof(StaffNameAndPosition));
                OnPropertyChanged(nameof(StaffPosition));
            }
        }

        /// <summary>
        /// With name X and position Y this yields "X (Y)". A null, empty or whitespace-only
        /// position yields just the name.
        /// </summary>
        public string StaffNameAndPosition =>
            string.IsNullOrWhiteSpace(this.StaffPosition) ? this.StaffName : $"{this.StaffName} ({this.StaffPosition})";

        public DateTime Date
        {
            get => this._date;
            set
            {
                // DateTime.Equals compares ticks only, so a value that differs only in Kind counts
                // as unchanged.
                if (DateTime.Equals(this._date, value))
                    return;

                this._date = value;
                OnPropertyChanged(nameof(DateString));
                OnPropertyChanged(nameof(ShortDateString));
                OnPropertyChanged(nameof(Year));
                OnPropertyChanged(nameof(Date));
            }
        }

        /// <summary>
        /// Recomputed on each read, so it always reflects the current Date after the notification
        /// raised by its setter.
        /// </summary>
        public string DateString => this.dateTimeFormatter.GetDateAndTime(this.Date);

        public string ShortDateString => this.dateTimeFormatter.GetAbbreviatedDate(this.Date);

        /// <summary>
        /// Built from the year number alone. A default DateTime gives "1".
        /// </summary>
        public string Year => this.Date.Year.ToString() ?? "Ukendt dato";

        public DateTime? ReadTime
        {
            get => this._readTime;
            set
            {
                // Both null counts as equal, so clearing an already unread entry raises nothing.
                if (Nullable.Equals(this.ReadTime, value))
                    return;

                this._readTime = value;
                OnPropertyChanged(nameof(ReadTime));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills the name only when the argument is omitted. The setters pass
        /// names explicitly because they also announce other properties.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
