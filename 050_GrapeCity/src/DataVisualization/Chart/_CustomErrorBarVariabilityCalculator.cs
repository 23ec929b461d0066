/*
 * Builds error bar variabilities from error amounts the user supplies, taken either from a fixed
 * list of positive/negative pairs or from an aggregated data field of each point. _calculateBy
 * resets a cursor into the list, then asks getErrorValue for each valid value twice, upper then
 * lower, and combines both with the value through Variability._from. Null or NaN values get
 * Variability._illegal instead. _calculate returns null, so only _calculateBy produces results.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CustomErrorBarVariabilityCalculator : IVariabilityCalculator
    {
        readonly Options.IErrorBarOption _option;

        /// <summary>
        /// Cursor into option.errorValues; it advances only after a lower lookup, so calls must
        /// come in upper-then-lower pairs per point.
        /// </summary>
        double _valueIndex;

        public _CustomErrorBarVariabilityCalculator(Options.IErrorBarOption option)
        {
            _option = option;

            this._valueIndex = 0;
        }

        public bool _replaceJoin()
        {
            return false;
        }

        double? getErrorValue(ICartesianPointView pointView, ICartesianPlotView plotView, bool upper)
        {
            Options.IErrorBarOption option = this._option;

            if (option.errorValues != null)
            {
                System.Collections.Generic.List<Options.IErrorValueOption> errorValues = option.errorValues;

                // Once the cursor is past the last entry, every remaining point gets NaN on both
                // sides.
                if (!(this._valueIndex < errorValues.Count))
                {
                    return new double?(double.NaN);
                }

                if (upper)
                {
                    return errorValues.@get(this._valueIndex).positive;
                }

                // Example: with the cursor at 0, the upper call returns entry 0's positive, and
                // the lower call returns entry 0's negative and moves the cursor to 1.
                double index = this._valueIndex;

                this._valueIndex = index + 1;

                return errorValues.@get(index).negative;
            }

            // Without an errorValues list, both sides read the same field named by errorField,
            // aggregated over the point with option.aggregate; a missing field, or a non-numeric
            // or NaN value, gives NaN.
            if (option.errorField == null)
            {
                return new double?(double.NaN);
            }

            IDataField field = plotView._getDefinition()._dataSchema._fields.@get(option.errorField);

            if (field == null)
            {
                return new double?(double.NaN);
            }

            Options.DataValueType value = ((IPointView)pointView)._getAggregateValue(field, option.aggregate, 1);

            if (value == null || !_DataValueTypeExtension._isNumber(value))
            {
                return new double?(double.NaN);
            }

            if (Functions.isNaN((double)value))
            {
                return new double?(double.NaN);
            }

            return new double?((double)value);
        }

        public System.Collections.Generic.List<IVariability> _calculate(System.Collections.Generic.List<double?> values)
        {
            return null;
        }

        public System.Collections.Generic.List<IVariability> _calculateBy(System.Collections.Generic.List<double?> values, System.Collections.Generic.List<ICartesianPointView> pointViews, ICartesianPlotView plotView)
        {
            if (values == null || values.Count <= 0)
            {
                return null;
            }

            System.Collections.Generic.List<IVariability> vs = new System.Collections.Generic.List<IVariability>();

            // Reset so that each call starts again at the first errorValues entry.
            this._valueIndex = 0;

            for (int i = 0; i < values.Count; i++)
            {
                IVariability v = null;

                // pointViews is read at the same index as values, so it needs at least as many
                // entries.
                ICartesianPointView pointView = pointViews.@get(i);

                double? value = values.@get(i);

                // Invalid values skip getErrorValue, so the cursor does not move for them; list
                // entries pair with valid values in order, not with positions.
                if (!value.HasValue || Functions.isNaN(values.@get(i)))
                {
                    v = Variability._illegal();
                }
                else
                {
                    double? upper = this.getErrorValue(pointView, plotView, true);

                    double? lower = this.getErrorValue(pointView, plotView, false);

                    value = values.@get(i);

                    v = Variability._from(upper, lower, value.Value);
                }

                vs.push(new IVariability[] { v });
            }

            return vs;
        }
    }
}
