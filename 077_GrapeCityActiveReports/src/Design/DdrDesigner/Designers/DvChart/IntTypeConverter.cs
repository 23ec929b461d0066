/*
 * Base type converter for whole-number properties with an inclusive range fixed by the subclass
 * constructor. Only string input is handled here: it is parsed with NumberStyles.Any under the
 * given culture. Text that does not parse throws ArgumentException, and a number outside the range
 * throws ArgumentOutOfRangeException with a localized range message. Values that are not strings
 * go to the base TypeConverter.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    using System.ComponentModel;

    internal abstract class IntTypeConverter : TypeConverter
    {
        private int _minValue;
        private int _maxValue;

        /// <param name="minValue">Specifies the minimum value of the converter's allowed range.</param>
        /// <param name="maxValue">Specifies the maximum value of the converter's allowed range.</param>
        internal IntTypeConverter(int minValue, int maxValue)
        {
            _minValue = minValue;
            _maxValue = maxValue;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(
            ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            var str = value as string;
            if (str != null)
            {
                if (int.TryParse(str, System.Globalization.NumberStyles.Any, culture, out var intValue))
                {
                    // Both bounds are inclusive: with a range of 1 to 10, "1" and "10" are
                    // returned as ints, while "0" and "11" throw.
                    if (intValue < _minValue || intValue > _maxValue)
                        throw new System.ArgumentOutOfRangeException(
                            nameof(value), string.Format(Resources.Ddr.Resources.InvalidRange, _minValue, _maxValue));
                    return intValue;
                }

                throw new System.ArgumentException(GrapeCity.ActiveReports.Design.Resources.CommonResources.InvalidIntegerValue);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}
