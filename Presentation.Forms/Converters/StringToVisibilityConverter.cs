/*
 * The as cast turns a value that is not a string into null, so it counts as empty. ConvertBack
 * throws, so the binding must be one-way.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Presentation.Forms.Converters
{
    /// <summary>
    /// True when the string has text.
    /// </summary>
    public class StringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // For example, " " gives true because whitespace counts as text here; null and "" give
            // false.
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
