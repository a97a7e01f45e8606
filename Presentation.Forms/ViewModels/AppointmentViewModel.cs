/*
 * Holds one appointment's details for display and drives its cancel option. The constructor
 * resolves the date formatter, the repository and the exception handler from the XLabs resolver,
 * so these must be registered before any instance is created. The Date setter converts incoming
 * values into the local time zone, and DateString formats that stored value on each read.
 * LoadAsync asks the repository whether cancelling is disabled and sets IsCancelable to the
 * opposite.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

using Core.DomainModels;
using Core.DomainServices;

using NodaTime;

using Presentation.Forms.DataFormatters;
using Presentation.Forms.DependencyServices;

using XLabs.Ioc;

namespace Presentation.Forms.ViewModels
{
    public class AppointmentViewModel : IViewModel, INotifyPropertyChanged
    {
        private readonly IDateTimeFormatter dateTimeFormatter;
        private readonly ITK2Repository repository;
        /// <summary>
        /// Captured once as TimeZoneInfo.Local when the object is built; every Date conversion uses
        /// this zone.
        /// </summary>
        private readonly TimeZoneInfo timeZoneInfo;

        public AppointmentViewModel()
        {
            timeZoneInfo = TimeZoneInfo.Local;
            dateTimeFormatter = Resolver.Resolve<IDateTimeFormatter>();
            repository = Resolver.Resolve<ITK2Repository>();
            ExceptionHandler = Resolver.Resolve<IExceptionHandler>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IExceptionHandler ExceptionHandler { get; }

        public int Id { get; set; }

        public string PatientName { get; set; }

        public int PatientId { get; set; }

        public string PersonelName { get; set; }

        public int PersonelId { get; set; }

        private DateTime date;

        public DateTime Date
        {
            get { return date;  }
            set
            {
                // Compares the raw incoming value with the stored one and skips the conversion
                // when they are equal.
                if (date.Equals(value))
                    return;
                // ConvertTime picks the source zone from value.Kind, treating Unspecified as
                // local; for example, 10:00 UTC is stored as 12:00 when the local offset is +2.
                date = TimeZoneInfo.ConvertTime(value, timeZoneInfo);
            }
        }

        public string Clinic { get; set; }

        public string MeetingCode { get; set; }

        public string MeetingDescription { get; set; }

        public bool ConsentNeed { get; set; }

        public string DateString
        {
            get
            {
                // Rebuilt on every get from the current Date, giving a string of the form
                // "<weekday> d. <date> kl. <time>".
                return $"{dateTimeFormatter.GetDayOfWeek(Date)} d. {dateTimeFormatter.GetDate(Date)} kl. {dateTimeFormatter.GetAbbreviatedTime(Date)}";
            }
        }

        public bool IsEditable { get; set; }

        public bool IsCancelable { get; set; }

        public bool MaxMoveExceeded { get; set; }

        public string Comment { get; set; }

        /// <summary>
        /// Starts true, so consent counts as set until a caller clears it.
        /// </summary>
        public bool IsConsentSet { get; set; } = true;

        public bool IsHealthSchemeTooOld { get; set; }

        public bool ShowConsentInfoOnBookingConfirmation { get; set; }

        public async Task LoadAsync()
        {
            await ExceptionHandler.WrapWithExceptionHandlingAsync(async () =>
            {
                // The repository reports whether cancelling is disabled, so the result is negated:
                // true from the repository makes IsCancelable false.
                IsCancelable = !await repository.GetAppointments_DisableCancelAppointmentAsync();
            });
        }
    }
}
