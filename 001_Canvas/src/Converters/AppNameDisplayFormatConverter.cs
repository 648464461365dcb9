/*
 * A WPF binding converter that shortens displayed names: text longer than the limit is cut to that
 * many characters and followed by an ellipsis.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace Canvas.Converters
{
    public class AppNameDisplayFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // The converter parameter sets the limit, which defaults to 50 when absent; a
            // non-numeric parameter makes Convert.ToInt32 throw. With a limit of 5, "ABCDEFG"
            // becomes "ABCDE..." and "ABC" is unchanged. A null value becomes an empty string.
            int nMaxLength = parameter != null ? System.Convert.ToInt32(parameter) : 50;
            StringBuilder sb = new StringBuilder();
            if (value != null)
            {
                if (value.ToString().Length > nMaxLength)
                {
                    for (int counter = 0; counter < value.ToString().Length; counter++)
                    {
                        if (counter < nMaxLength)
                        {
                            sb.Append(value.ToString()[counter]);
                        }
                    }
                    sb.Append("...");
                }
                else
                {
                    sb.Append(value.ToString());
                }
            }
            return sb.ToString();
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Conversion is one way only; converting back always throws.
            throw new NotSupportedException();
        }
    }
}
