/*
 * Decoder repairs text whose Windows-1251 bytes were read as Windows-1252. It re-encodes the
 * string to 1252 bytes, decodes those bytes as 1251, and keeps whichever version has more letters
 * or digits. Each choice is cached per input, and EncodingConverter applies the same repair to
 * bound values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using ActivePlayer.Encodings;

namespace ActivePlayer.Converters
{
    public static class Decoder
    {
        /// <summary>
        /// The cache is keyed by the original string, so a repeated input returns the earlier
        /// choice without decoding again.
        /// </summary>
        private static readonly Dictionary<string, string> DecodedData = new Dictionary<string, string>();

        public static string ToSafeString(this object value)
        {
            // A null input stays null; any other object is repaired through its ToString text.
            return value == null ? null : ToSafeString(value.ToString());
        }

        public static string ToSafeString(this string value)
        {
            if (DecodedData.ContainsKey(value))
            {
                return DecodedData[value];
            }

            var bytes = CustomEncoding.Windows1252.GetBytes(value);
            var result = CustomEncoding.Windows1251.GetString(bytes, 0, bytes.Length);

            var count = 0;
            var newCount = 0;

            for (var i = 0; i < result.Length; i++)
            {
                if(char.IsLetterOrDigit(value[i])) count++;
                if (char.IsLetterOrDigit(result[i])) newCount++;
            }

            // The original is kept only when it has strictly more letters or digits; a tie keeps
            // the re-decoded text.
            var str = count > newCount ? value : result;
            
            DecodedData.Add(value, str);

            return str;                      
        }      
    }

    public class EncodingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value.ToSafeString();
        }        

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
