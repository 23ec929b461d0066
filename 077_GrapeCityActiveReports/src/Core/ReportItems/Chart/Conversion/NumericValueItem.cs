/*
 * Comparable plot item holding a nullable numeric value and an nly dimension. Both are captured
 * from the series element's _value and _getXValue at construction. _assign and equalsWith extend
 * the base item with these two fields.
 */
using System;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Chart.Cartesian.DataLabel;
using GrapeCity.DataVisualization.Chart.Components.Algorithm;
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
    internal class NumericValueItem<T0> : ValueItemBase<T0>, IValueDimension, IPlotItem2, IComparableItem, IEquatableItem<IComparableItem> where T0 : SeriesElement
    {
        private Nullable<Double> numericValue;
        private nly dimension;
        public NumericValueItem(T0 element) : base(element)
        {
            numericValue = element._value();
            dimension = element._getXValue();
        }
        public Nullable<Double> _getValue()
        {
            return numericValue;
        }
        public nly _getDimension()
        {
            return dimension;
        }
        /// <summary>
        /// Values are copied only from an IValueDimension. Any other item still goes through the
        /// base assignment, leaving these fields unchanged.
        /// </summary>
        public override void _assign(IComparableItem item)
        {
            if (item is IValueDimension)
            {
                var other = ((IValueDimension)item);
                numericValue = other._getValue();
                dimension = other._getDimension();
            }
            base._assign(item);
        }
        /// <summary>
        /// Equality needs an IValueDimension, base equality, and matches under both
        /// pit._numberEqualityComparer and rtx._dataValueTypeEqualityComparer. Any failure returns
        /// false.
        /// </summary>
        public override Boolean equalsWith(IComparableItem item)
        {
            if (item is IValueDimension)
            {
                var other = ((IValueDimension)item);
                if (base.equalsWith(item))
                {
                    if (pit._numberEqualityComparer._equalsWith(numericValue, other._getValue()) && rtx._dataValueTypeEqualityComparer._equalsWith(dimension, other._getDimension()))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }
    }
}
