/*
 * The converter turns a nullable TimeSpan into its total whole minutes as text, and it converts
 * one way only.
 */
using System;
using System.Windows.Data;

namespace ActivePlayer.Converters
{
    public class AbsMinutesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var time = (TimeSpan?) value;

            if (time.HasValue)
            {
                // Seconds are dropped; for example, 1 day 2 h 5 min 40 s gives 5 + 120 + 1440 =
                // 1565.
                return (time.Value.Minutes + (time.Value.Hours*60) + (time.Value.Days*24*60)).ToString();
            }

            // A null time shows this placeholder instead of a number.
            return "**";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
