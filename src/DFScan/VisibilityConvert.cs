/*
 * Converts a bound value to Visible when its string form equals the converter parameter's, and to
 * Collapsed otherwise; for example, value Card with parameter Card shows the element. Converting
 * back returns null.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TrueCredit.Client.Controls;

namespace DFScan
{
    public class VisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value.ToString() == parameter.ToString())
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
