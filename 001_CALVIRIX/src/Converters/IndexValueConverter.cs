using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;

namespace CALVIRIX.Converters
{
    /// <summary>
    /// An item's number in its list, from 1. A ConverterParameter is not bound, so the parameter
    /// arrives as the Binding written in the XAML; its Source is the list view.
    /// </summary>
    public class IndexValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var items = ((parameter as Binding)?.Source as ItemsView)?.ItemsSource as IList;
            var index = items?.IndexOf(value) ?? -1;
            return index < 0 ? "" : (index + 1).ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
