/*
 * Builds error-bar variabilities from error amounts the user supplies, either as a fixed list of
 * positive and negative values or as a data field read from each point. _calculateBy walks the
 * values in parallel with their point views. For each usable value it fetches a positive and then
 * a negative error through _getErrorBarValue and combines them with the value. When a list is
 * given, a counter shared across calls picks out which list entry each point uses.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CustomErrorBarVariabilityCalculator : IVariabilityCalculator
    {
        private readonly IErrorBarOption _option;
        /// <summary>
        /// Index into option.errorValues. It is reset at the start of _calculateBy and moves
        /// forward once per point, when the negative value is read.
        /// </summary>
        private double _valueCount;

        public _CustomErrorBarVariabilityCalculator(IErrorBarOption option)
        {
            this._option = option;
            this._valueCount = 0;
        }

        public bool _replaceJoin()
        {
            return false;
        }

        /// <summary>
        /// A non-null errorValues list takes precedence over errorField. When nothing usable is
        /// found, the method returns NaN rather than null.
        /// </summary>
        private double? _getErrorBarValue(ICartesianPointView pointView, ICartesianPlotView plotView, bool positive)
        {

            var option = this._option;

            if (option.errorValues != null)
            {
                List<IErrorValueOption> errorValues = option.errorValues;
                if (this._valueCount < errorValues.Count)
                {
                    // The positive read leaves the counter alone and the negative read advances
                    // it, so for each point the positive call must come before the negative one.
                    // Once the counter passes the list's length, NaN is returned.
                    if (positive)
                    {
                        return errorValues.get(this._valueCount).positive;
                    }
                    return errorValues.get(this._valueCount++).negative;
                }
                return double.NaN;
            }

            if (option.errorField != null)
            {
                IDataField errorField = plotView._getDefinition()._dataSchema._fields.get(option.errorField);
                if (errorField != null)
                {
                    // The field's aggregate value for the point is used only if it is a number and
                    // not NaN.
                    DataValueType errorValue = pointView._getAggregateValue(errorField, option.aggregate, 1);
                    if (errorValue != null && _DataValueTypeExtension._isNumber(errorValue) && !Functions.isNaN((double)errorValue))
                    {
                        return (double)errorValue;
                    }
                }
            }

            return double.NaN;
        }

        /// <summary>
        /// Returns null, because custom error amounts need the point views that _calculateBy
        /// receives.
        /// </summary>
        public List<IVariability> _calculate(List<double?> values)
        {
            return null;
        }

        /// <summary>
        /// Returns null for a null or empty values list. pointViews is read at the same index as
        /// values, so it needs at least as many entries.
        /// </summary>
        public List<IVariability> _calculateBy(List<double?> values, List<ICartesianPointView> pointViews, ICartesianPlotView plotView)
        {
            List<IVariability> variabilities = null;
            if (values == null)
            {
                return null;
            }

            if (values.Count <= 0)
            {
                return null;
            }

            variabilities = new List<IVariability>();

            this._valueCount = 0;

            int i = 0;

            while (i < values.Count)
            {
                IVariability variability = null;
                ICartesianPointView pointView = pointViews.get(i);

                double? value = values.get(i);
                // Null or NaN values get an illegal variability and do not advance the counter.
                // Example: with errorValues [{+1,-2},{+3,-4}] and values [10, null, 20], point 0
                // gets +1/-2, point 1 is illegal, and point 2 gets +3/-4.
                if (value != null && !Functions.isNaN(values.get(i)))
                {
                    double? value1 = this._getErrorBarValue(pointView, plotView, true);
                    double? value2 = this._getErrorBarValue(pointView, plotView, false);

                    variability = Variability._from(value1, value2, value.Value);
                }
                else
                {
                    variability = Variability._illegal();
                }
                variabilities.push(variability);
                i++;
            }

            return variabilities;
        }
    }
}
