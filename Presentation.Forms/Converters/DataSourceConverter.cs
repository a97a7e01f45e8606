using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace Presentation.Forms.Converters
{
    /// <summary>
    /// True for a loaded list without items, so a "nothing found" text can bind its IsVisible to
    /// the list; a list not loaded yet (null) gives false.
    /// </summary>
    public class DataSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is ICollection collection && collection.Count == 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
