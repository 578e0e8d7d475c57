/*
 * Formats a byte count for display using decimal units. It switches to French unit labels when the
 * bound language tag is the French tag.
 */
namespace RalmeDor.Views.Converters
{
    using System;
    using System.Windows.Data;
    using RalmeDor.Models.Commons;

    public class FileSizeConverter : IMultiValueConverter
    {
        public Object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // An unset input means the binding has no value yet, so conversion is skipped until it
            // does.
            if (Array.IndexOf(values, System.Windows.DependencyProperty.UnsetValue) >= 0)
            {
                // DataGridのセル生成中はバインディングの値がまだない。
                return System.Windows.DependencyProperty.UnsetValue;
            }

            // Index 0 is the size in bytes and index 1 the language tag, so the binding must
            // supply both in that order.
            Object value = values[0];
            Object language = values[1];

            string result;
            double mb = 1000 * 1000;
            double kb = 1000;

            double size = System.Convert.ToDouble(value);
            double mbSize = Math.Truncate(size / mb);
            double kbSize = Math.Truncate(size / kb);

            string prefixMb = "MB";
            string prefixKb = "KB";
            if ((string)language == AppInfo.SupportedLanguageTag.French)
            {
                prefixMb = "Mo";
                prefixKb = "Ko";
            }

            // Decimal thresholds are used: 1,500,000 gives mbSize 1, so it shows as MB with two
            // decimals (1.50). 2,500 gives mbSize 0 and kbSize 2, so it shows 2.50 KB.
            if (mbSize > 0)
            {
                result = string.Format("{0} {1}", (size / mb).ToString("N2"), prefixMb);
            }
            else if (kbSize > 0)
            {
                result = string.Format("{0} {1}", (size / kb).ToString("N2"), prefixKb);
            }
            else
            {
                // Sizes below 1000, including zero, are shown as 1 KB rather than as bytes.
                result = string.Format("1 {0}", prefixKb);
            }
            return result;
        }

        public Object[] ConvertBack(Object value, Type[] targetTypes, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
