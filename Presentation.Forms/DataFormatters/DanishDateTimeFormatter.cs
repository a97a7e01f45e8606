/*
 * Builds the Danish strings by hand from fixed name tables instead of culture formatting, so the
 * output is the same on every device. Only ConvertUtcToDanishTimeZone shifts a time. The format
 * methods print the DateTime's fields exactly as given, so a UTC value prints as UTC unless it is
 * converted first.
 */
using System;
using NodaTime;

namespace Presentation.Forms.DataFormatters
{
    /// <summary>
    /// Danish wording that does not depend on the device culture, for example "mandag",
    /// "3. marts 2025", "3. mar. 2025" and "09.30".
    /// </summary>
    public class DanishDateTimeFormatter : IDateTimeFormatter
    {
        private static readonly string[] MonthNames =
        {
            "januar", "februar", "marts", "april", "maj", "juni",
            "juli", "august", "september", "oktober", "november", "december"
        };

        private static readonly string[] MonthAbbreviations =
        {
            "jan.", "feb.", "mar.", "apr.", "maj", "jun.", "jul.", "aug.", "sep.", "okt.", "nov.", "dec."
        };

        private static readonly string[] DayNames =
        {
            "søndag", "mandag", "tirsdag", "onsdag", "torsdag", "fredag", "lørdag"
        };

        private static readonly DateTimeZone DanishTimeZone = DateTimeZoneProviders.Tzdb["Europe/Copenhagen"];

        public string GetDate(DateTime date)
        {
            // Month runs from 1 to 12, so subtracting one gives the table index. For example, 3
            // March 2025 gives "3. marts 2025", with no zero padding on the day.
            return $"{date.Day}. {MonthNames[date.Month - 1]} {date.Year}";
        }

        public string GetAbbreviatedDate(DateTime date)
        {
            return $"{date.Day}. {MonthAbbreviations[date.Month - 1]} {date.Year}";
        }

        public string GetTime(DateTime date)
        {
            // Each field is padded to two digits and joined with dots, so 9:05:07 gives
            // "09.05.07".
            return $"{date.Hour:00}.{date.Minute:00}.{date.Second:00}";
        }

        public string GetAbbreviatedTime(DateTime date)
        {
            return $"{date.Hour:00}.{date.Minute:00}";
        }

        public string GetDateAndTime(DateTime date)
        {
            return $"{GetDate(date)} kl. {GetAbbreviatedTime(date)}";
        }

        public string GetDayOfWeek(DateTime date)
        {
            // DayOfWeek numbers Sunday as 0, which is why the table starts with søndag.
            return DayNames[(int)date.DayOfWeek];
        }

        public DateTime ConvertUtcToDanishTimeZone(DateTime date)
        {
            // SpecifyKind marks the value as UTC whatever its Kind, because FromDateTimeUtc
            // rejects any other kind. The zone's rules then add summer time: 12:00 UTC on 1 July
            // becomes 14:00.
            return Instant.FromDateTimeUtc(DateTime.SpecifyKind(date, DateTimeKind.Utc))
                .InZone(DanishTimeZone)
                .ToDateTimeUnspecified();
        }
    }
}
