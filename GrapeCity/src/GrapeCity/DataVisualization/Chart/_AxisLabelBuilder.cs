/*
 * Turns axis values into label text by picking a format string and handing it, with the value, to
 * a string-formatting provider found in the axis and coordinate-system plugins. The format comes
 * first from the axis option, then from a field or dimension definition, and for numbers last from
 * the spacing between ticks on the axis scale. One shared instance is created lazily by
 * defaultAxisLabelBuilder.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using TsMath = GrapeCity.DataVisualization.TypeScript.Math;
namespace GrapeCity.DataVisualization.Chart
{
    public class _AxisLabelBuilder
    {
        private static _AxisLabelBuilder _defaultAxisLabelBuilder;

        /// <summary>
        /// The Synchronized attribute makes callers run this one at a time, so concurrent first
        /// calls create only one instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static _AxisLabelBuilder defaultAxisLabelBuilder()
        {
            if (_defaultAxisLabelBuilder == null)
                _defaultAxisLabelBuilder = new _AxisLabelBuilder();
            return _defaultAxisLabelBuilder;
        }

        public string buildLabel(DataValueType value, IAxisView axisView, System.Collections.Generic.List<IDimension> dimensions, IDataFieldDefinition fieldDefinition = null)
        {
            IStringFormatting stringFormatProvider = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(axisView._getDefinition()._option.plugins, axisView._getCoordinateSystemView()._getDefinition()._pluginCollection);
            // With no formatting provider, the label is the value's own text, or null for a null
            // value.
            if (stringFormatProvider == null)
                return value != null ? value.toString() : null;

            string formatString = getLabelFormat(value, axisView, dimensions, fieldDefinition);
            // With no configured format, numbers and dates fall back to the provider's default;
            // other values keep a null format.
            if (formatString == null)
            {
                if (_DataValueTypeExtension._isNumber(value))
                    formatString = stringFormatProvider.defaultFormat(DataType.Number, false);
                else if (_DataValueTypeExtension._isDate(value))
                    formatString = stringFormatProvider.defaultFormat(DataType.Date, false);
            }

            string formatType;
            // The axis option's format type goes to the provider even when the format string came
            // from elsewhere.
            if (axisView._getDefinition()._option.format != null)
                formatType = axisView._getDefinition()._option.format.type;
            else
                formatType = null;

            return stringFormatProvider.format(formatString, value, formatType);
        }

        public string getLabelFormat(DataValueType value, IAxisView axisView, System.Collections.Generic.List<IDimension> dimensions, IDataFieldDefinition fieldDefinition)
        {
            string formatString = null;
            IFormatOption formatOption = axisView._getDefinition()._option.format;
            if (formatOption != null)
                formatString = formatOption.value;
            if (formatString != null)
                return formatString;

            formatString = getFieldFormat(dimensions, fieldDefinition);
            // Values that are not numbers stop here, possibly with a null format; only numbers go
            // on to a format derived from the scale.
            if (!_DataValueTypeExtension._isNumber(value) || formatString != null)
                return formatString;

            double? maximum = axisView._scaleModel._maximum;
            double? minimum = axisView._scaleModel._minimum;
            double? tickNumber = axisView._scaleModel._getTickNumber();
            // Tick spacing is range over tick count, e.g. maximum 10, minimum 0 and 4 ticks give
            // 2.5; a major unit that is not NaN replaces it.
            double? unit = ((maximum ?? 0d) - (minimum ?? 0d)) / (tickNumber ?? 0d);
            if (!Functions.isNaN(axisView._scaleModel._majorUnit))
                unit = axisView._scaleModel._majorUnit;
            return getNumberFormat(unit);
        }

        private string getFieldFormat(System.Collections.Generic.List<IDimension> dimensions, IDataFieldDefinition fieldDefinition)
        {
            // A non-null dimension list wins over fieldDefinition, even when no dimension yields a
            // format.
            if (dimensions != null)
                return getDimensionFormat(dimensions);
            if (fieldDefinition != null)
                return fieldDefinition._format;
            return null;
        }

        private string getDimensionFormat(System.Collections.Generic.List<IDimension> dimensions)
        {
            // Dimensions are checked from last to first; the first data-field dimension with a
            // definition decides, even if its format is null.
            foreach (IDimension dimension in ArrayExtension.reverse<IDimension>(ArrayExtension.slice<IDimension>(dimensions)))
            {
                if (!(dimension is IDataFieldDimension))
                    continue;
                IDataFieldDefinition definition = ((IDataFieldDimension)dimension)._getDataFieldDefinition();
                if (definition != null)
                    return definition._format;
            }
            return null;
        }

        private string getNumberFormat(double? unit)
        {
            if (!unit.HasValue)
            {
                double rounded = TsMath.round(unit);
                if (rounded == 0d || Functions.isNaN(rounded))
                    return "n";
                return "n0";
            }

            // The unit's decimal places set the precision, e.g. 2.005 gives "n3", while 0 places
            // give plain "n".
            int decimalPlaces = getDecimalPlaces(unit.Value);
            if (decimalPlaces <= 0)
                return "n";
            return "n" + decimalPlaces.ToString();
        }

        private int getDecimalPlaces(double unit)
        {
            if (unit <= 0d || Functions.isNaN(unit))
                return 0;
            // Only the fractional part counts: 2.005 leaves 0.005, whose base-10 log of about -2.3
            // floors to -3, giving 3 places.
            unit -= TsMath.floor(unit);
            if (unit == 0d)
                return 0;
            int decimalPlaces = -(int)TsMath.floor(TsMath.log(unit) / TsMath.LN10);
            // Fewer than three places give 0, so 0.05 (log about -1.3, floored to -2, giving 2)
            // leaves the plain "n" format.
            if (decimalPlaces > 2)
                return decimalPlaces;
            return 0;
        }
    }
}
