using System;
using System.Globalization;
using Xamarin.Forms;

namespace Infrastructure
{
    /// <summary>
    /// Binds a bool the other way round, e.g. IsEnabled to a "processed" flag.
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }
}
