/*
 * Checks DanishDateTimeFormatter's conversion from UTC to Danish time and its Danish wording for
 * days, dates and times.
 */
using System;
using Presentation.Forms.DataFormatters;
using Xunit;

namespace BookTand.Tests
{
    public class DanishDateTimeFormatterTests
    {
        private readonly DanishDateTimeFormatter formatter = new DanishDateTimeFormatter();

        /// <summary>
        /// The January row gains one hour and the July row two, so the conversion applies summer
        /// time rather than a fixed offset.
        /// </summary>
        [Theory]
        [InlineData("2025-01-15T10:00:00", "2025-01-15T11:00:00")]
        [InlineData("2025-07-15T10:00:00", "2025-07-15T12:00:00")]
        public void UtcBecomesDanishTimeWithSummerTime(string utc, string danish)
        {
            Assert.Equal(DateTime.Parse(danish), formatter.ConvertUtcToDanishTimeZone(DateTime.Parse(utc)));
        }

        [Fact]
        public void WordingIsDanish()
        {
            // 3 March 2025 is a Monday. 09:05:07 shows that hours are zero-padded and the parts
            // are joined by dots, and that GetDateAndTime leaves out the seconds.
            var date = new DateTime(2025, 3, 3, 9, 5, 7);

            Assert.Equal("mandag", formatter.GetDayOfWeek(date));
            Assert.Equal("3. marts 2025", formatter.GetDate(date));
            Assert.Equal("3. mar. 2025", formatter.GetAbbreviatedDate(date));
            Assert.Equal("09.05.07", formatter.GetTime(date));
            Assert.Equal("3. marts 2025 kl. 09.05", formatter.GetDateAndTime(date));
        }
    }
}
