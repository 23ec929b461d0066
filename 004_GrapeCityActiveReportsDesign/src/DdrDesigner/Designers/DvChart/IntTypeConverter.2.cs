namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
  using System;
  using System.ComponentModel;
  using System.Globalization;

  /// <summary>
  /// Defines the member variables and methods common to all type converter classes for integer in the range of,
  /// minValue and maxValue.
  /// </summary>
  internal abstract class IntTypeConverter : TypeConverter
  {
    private int _minValue;
    private int _maxValue;

    /// <summary>
    /// Initializes a new instance of the <see cref="IntTypeConverter"/> class.
    /// </summary>
    /// <param name="minValue">The minimum value.</param>
    /// <param name="maxValue">The maximum value.</param>
    internal IntTypeConverter(int minValue, int maxValue)
    {
      _minValue = minValue;
      _maxValue = maxValue;
    }

    /// <summary>Returns whether this converter can convert an object of the specified type to the type of this converter.</summary>
    /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
    /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
    /// <param name="sourceType">A <see cref="Type" /> that represents the type you want to convert from.</param>
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      // Only strings are added here; every other source type is decided by the base class.
      return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
    }

    /// <summary>Converts the specified value to <see cref="int"/>.</summary>
    /// <returns>The converted value.</returns>
    /// <param name="value">The value to convert. </param>
    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      var stringValue = value as string;
      if (stringValue != null)
      {
        int result;
        // NumberStyles.Any accepts thousands separators, currency symbols and parentheses in the
        // given culture, so "(45)" parses as -45; fractional text such as "1.5" still fails
        // because int parsing rejects non-zero decimals.
        if (int.TryParse(stringValue, NumberStyles.Any, culture, out result))
        {
          // Both bounds are inclusive, so minValue and maxValue themselves are accepted.
          if (result >= _minValue && result <= _maxValue)
          {
            return result;
          }

          // Parsed but out of range raises a different exception than unparseable text, letting
          // the grid show a range message.
          throw new ArgumentOutOfRangeException("value", string.Format(Resources.Ddr.Resources.InvalidRange, _minValue, _maxValue));
        }

        throw new ArgumentException(Resources.CommonResources.InvalidIntegerValue);
      }

      // Non-string input falls through to the base converter, which throws NotSupportedException
      // for types it cannot handle.
      return base.ConvertFrom(context, culture, value);
    }
  }
}
