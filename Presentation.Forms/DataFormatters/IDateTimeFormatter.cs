/*
 * Contract turning a DateTime into date, time, combined and weekday strings, in full or
 * abbreviated form.
 */
using System;

namespace Presentation.Forms.DataFormatters
{
	public interface IDateTimeFormatter
	{
		string GetDate(DateTime date);
		string GetAbbreviatedDate(DateTime date);
		string GetTime(DateTime date);
		string GetAbbreviatedTime(DateTime date);
		string GetDateAndTime(DateTime date);
		string GetDayOfWeek(DateTime date);

		/// <summary>
		/// Takes a UTC DateTime and returns it converted to the Danish time zone.
		/// </summary>
		DateTime ConvertUtcToDanishTimeZone(DateTime date);
	}
}
