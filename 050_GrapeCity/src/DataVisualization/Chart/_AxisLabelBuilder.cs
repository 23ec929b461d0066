/*
 * Turns an axis tick value into label text. The plugin-supplied string formatter is looked up on
 * every call. A format string is chosen by priority: first the axis option's explicit format, then
 * the data field format taken from the dimensions or field definition, then, for numbers only, one
 * derived from the scale's tick spacing. When no formatter is available, the value's own text is
 * returned unformatted. The lazily created shared instance holds no other state.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AxisLabelBuilder
    {
        private static _AxisLabelBuilder _defaultAxisLabelBuilder;

        /// <summary>
        /// The synchronized attribute locks each call, so concurrent first callers still end up
        /// sharing one instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _AxisLabelBuilder defaultAxisLabelBuilder()
        {
            if(_defaultAxisLabelBuilder == null)
            {
                _defaultAxisLabelBuilder = new _AxisLabelBuilder();
            }

            return _defaultAxisLabelBuilder;
        }

        public string buildLabel(DataValueType value, IAxisView axisView, List<IDimension> dimensions, IDataFieldDefinition fieldDefinition = null)
        {
            var stringFormatting = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(axisView._getDefinition()._option.plugins, axisView._getCoordinateSystemView()._getDefinition()._pluginCollection);
            // Without a formatter no format is chosen at all, and a null value yields a null
            // label.
            if (stringFormatting == null)
            {
                if (value != null)
                {
                    return value.toString();
                }
                else
                {
                    return null;
                }
            }

            string format = this.getLabelFormat(value, axisView, dimensions, fieldDefinition);
            // Values that are neither numbers nor dates keep a null format, and the formatter
            // receives it as is.
            if (format == null)
            {
                if (_DataValueTypeExtension._isNumber(value))
                {
                    format = stringFormatting.defaultFormat(DataType.Number, false);
                }
                else if (_DataValueTypeExtension._isDate(value))
                {
                    format = stringFormatting.defaultFormat(DataType.Date, false);
                }
            }

            // The axis option's format type is passed even when the format string itself came from
            // a dimension or a default.
            return stringFormatting.format(format, value, axisView._getDefinition()._option.format == null ? null : axisView._getDefinition()._option.format.type);
        }

        public string getLabelFormat(DataValueType value, IAxisView axisView, List<IDimension> dimensions, IDataFieldDefinition fieldDefinition)
        {
            string format = null;
            var formatOption = axisView._getDefinition()._option.format;
            if (formatOption != null)
            {
                format = formatOption.value;
            }

            // An explicit axis format always wins, even over data field formats.
            if (format != null)
            {
                return format;
            }

            format = this.getDimensionsFormat(dimensions, fieldDefinition);
            // Non-numeric values stop here, possibly with null, so buildLabel falls back to the
            // formatter's default for dates.
            if (!_DataValueTypeExtension._isNumber(value) || format != null)
            {
                return format;
            }

            var scaleModel = axisView._scaleModel;
            double? maxValue = scaleModel._maximum;
            double? minValue = scaleModel._minimum;
            double? tickNumber = scaleModel._getTickNumber();
            // Missing bounds or tick count count as zero; for example, maximum 10, minimum 0 and 4
            // ticks give a spacing of 2.5.
            double? tickInterval = ((maxValue.HasValue ? maxValue.Value : 0d) - (minValue.HasValue ? minValue.Value : 0d)) / (tickNumber.HasValue ? tickNumber.Value : 0d);
            // A major unit that is set replaces the computed spacing.
            if (!Functions.isNaN(scaleModel._majorUnit))
            {
                tickInterval = scaleModel._majorUnit;
            }
            format = this.getNumberFormat(tickInterval);

            return format;
        }

        private string getDimensionsFormat(List<IDimension> dimensions, IDataFieldDefinition fieldDefinition)
        {
            // When a dimension list is given, the field definition is ignored, even if no
            // dimension yields a format.
            if (dimensions != null)
            {
                return this.getLastDataFieldFormat(dimensions);
            }
            else if (fieldDefinition == null)
            {
                return null;
            }
            else
            {
                return fieldDefinition._format;
            }
        }

        private string getLastDataFieldFormat(List<IDimension> dimensions)
        {
            // Walking the reversed slice makes the last data-field dimension that has a definition
            // decide the format.
            foreach (var dimension in ArrayExtension.reverse<IDimension>(ArrayExtension.slice<IDimension>(dimensions)))
            {
                if (dimension is IDataFieldDimension)
                {
                    var definition = ((IDataFieldDimension)dimension)._getDataFieldDefinition();
                    if (definition != null)
                    {
                        // A found definition ends the search even if its format is null.
                        return definition._format;
                    }
                }
            }
            return null;
        }

        private string getNumberFormat(double? interval)
        {
            if (interval.HasValue)
            {
                int decimalCount = this.getDecimalCount(interval.Value);
                // For example, an interval of 0.005 gives 3 and the format n3, while 2.5 gives 0
                // and the plain n.
                if (decimalCount > 0)
                {
                    return "n" + decimalCount.ToString();
                }
                else
                {
                    return "n";
                }
            }
            else
            {
                double rounded = Math.round(interval);
                if (rounded == 0d)
                {
                    return "n";
                }
                else if (Functions.isNaN(rounded))
                {
                    return "n";
                }
                else
                {
                    return "n0";
                }
            }
        }

        private int getDecimalCount(double value)
        {
            if (value <= 0d)
            {
                return 0;
            }
            if (Functions.isNaN(value))
            {
                return 0;
            }
            // Only the fractional part matters, so 12.001 is treated as 0.001 and whole numbers
            // return 0.
            value -= Math.floor(value);
            if (value == 0d)
            {
                return 0;
            }
            // The negated floor of the base-10 logarithm counts the fractional places down to the
            // first nonzero digit: 0.005 has a logarithm of about -2.3, floor -3, so 3.
            int decimalCount = (int)Math.floor(Math.log(value) / Math.LN10);
            decimalCount = -decimalCount;
            // Counts of one or two become 0, so intervals such as 0.5 or 0.05 get the plain n
            // format.
            if (decimalCount > 2)
            {
                return decimalCount;
            }
            return 0;
        }
    }
}
