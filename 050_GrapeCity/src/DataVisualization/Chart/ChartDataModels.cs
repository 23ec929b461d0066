/*
 * Builds the data models for points in a cartesian chart. An abstract base keeps a point's plot,
 * group, x value, y values and detail value. A range subclass takes a lower and an upper bound
 * from the first two y values. The base constructor stores its arguments and then calls
 * _generateValues and _generateItem, so the subclass overrides run during base construction. The
 * items built this way get the x raw value under the x field name, and range points also get their
 * lower and upper raw values. When a point's filtered state changes, it removes or re-adds its
 * dimension values in linear dimensions and clears their min and max.
 */
using GrapeCity.DataVisualization.Basic;
using GrapeCity.DataVisualization.Basic.Models;
using GrapeCity.DataVisualization.Chart.Charts.cartesian._interface.dataModel;
using GrapeCity.DataVisualization.Chart.Models;
using GrapeCity.DataVisualization.Chart.Options;
using GrapeCity.DataVisualization.Components.DataSource.DataEncodingSetting.Definition;
using GrapeCity.DataVisualization.Expression;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// A point with a lower and an upper bound, whose value is the span between the two bounds.
    /// </summary>
    public class _RangeValuePointDataModel : _ValuePointDataModel, IRangeValuePointDataModel
    {
        /// <summary>
        /// The dimension values are taken from _yValues; the nullable doubles are cached copies of
        /// their numbers and can be changed through the setters.
        /// </summary>
        private IDimensionValue lowerDimensionValue;
        private IDimensionValue upperDimensionValue;
        private double? lowerValue;
        private double? upperValue;

        public DataValueType lower
        {
            get
            {
                return lowerDimensionValue.rawValue;
            }
        }

        public DataValueType upper
        {
            get
            {
                return upperDimensionValue.rawValue;
            }
        }

        /// <summary>
        /// A missing bound counts as 0. For example, lower 3 and upper 10 give 7, and an upper of
        /// 10 with no lower gives 10.
        /// </summary>
        public override double? _value()
        {
            double u = upperValue.HasValue ? upperValue.Value : 0;
            double l = !lowerValue.HasValue ? 0 : lowerValue.Value;
            return u - l;
        }

        public double? _getLower()
        {
            return lowerValue;
        }

        /// <summary>
        /// Updates the cached number and also pushes it into the lower dimension value, if there is
        /// one, so the two stay in step.
        /// </summary>
        public void _setLower(double? value)
        {
            lowerValue = value;
            if (lowerDimensionValue != null)
            {
                lowerDimensionValue._updatevalue(value);
            }
        }

        public double? _getUpper()
        {
            return upperValue;
        }

        public void _setUpper(double? value)
        {
            upperValue = value;
            if (upperDimensionValue != null)
            {
                upperDimensionValue._updatevalue(value);
            }
        }

        /// <summary>
        /// Only changes the dimension value and leaves upperValue as it was, so _getUpper and
        /// _value still return the earlier number.
        /// </summary>
        public void _updateUpperDimensionValue(double? value)
        {
            if (upperDimensionValue != null)
            {
                upperDimensionValue._updatevalue(value);
            }
        }

        public void _updateLowerDimensionValue(double? value)
        {
            if (lowerDimensionValue != null)
            {
                lowerDimensionValue._updatevalue(value);
            }
        }

        /// <summary>
        /// Runs inside the base constructor, before this class's constructor body.
        /// </summary>
        protected override void _generateValues()
        {
            base._generateValues();
            // Needs at least two y values: index 0 is the lower bound and index 1 the upper, and
            // any later values are ignored. With fewer than two, every bound is cleared and _value
            // returns 0.
            if (_yValues().Count > 1)
            {
                lowerDimensionValue = _yValues()[0];
                upperDimensionValue = _yValues()[1];
                lowerValue = lowerDimensionValue._value();
                upperValue = upperDimensionValue._value();
            }
            else
            {
                lowerDimensionValue = null;
                upperDimensionValue = null;
                lowerValue = null;
                upperValue = null;
            }
        }

        /// <summary>
        /// The base call writes the x value first, and then the range bounds are added to the same
        /// item.
        /// </summary>
        protected override void _generateItem()
        {
            base._generateItem();
            var yValueDefinition = _group()._yValueDefinition();
            var rangeValueEncodingDefinition = yValueDefinition as IRangeValueEncodingDefinition;
            if (rangeValueEncodingDefinition == null)
            {
                return;
            }

            // Both are null whenever _generateValues found fewer than two y values, so no range
            // fields are written in that case.
            if (lowerDimensionValue == null || upperDimensionValue == null)
            {
                return;
            }

            var item = _item();
            // Reads the dimension values set by _generateValues, which are set when there are two y values.
            item.set(rangeValueEncodingDefinition._lowerFieldDefinition._dataField._name, lowerDimensionValue.rawValue);
            item.set(rangeValueEncodingDefinition._upperFieldDefinition._dataField._name, upperDimensionValue.rawValue);
        }

        public _RangeValuePointDataModel(ICartesianPlotDataModel plot, ICartesianGroupDataModel group, IDataSlices dataSlices, IDimensionValue xValue, List<IDimensionValue> yValues, IDetailValue detailValue) : base(plot, group, dataSlices, xValue, yValues, detailValue)
        {
        }
    }

    /// <summary>
    /// Base for cartesian points that have one x dimension value and a list of y dimension values.
    /// The constructor builds the values and the item itself.
    /// </summary>
    public abstract class _ValuePointDataModel : _PointDataModel, ICartesianPointDataModel
    {
        private readonly ICartesianPlotDataModel plot;
        private readonly ICartesianGroupDataModel group;
        private readonly IDetailValue detailValue;
        private readonly IDimensionValue xValue;
        private readonly List<IDimensionValue> yValues;
        /// <summary>
        /// Not set by the constructor, so it stays null until _setSeries is called.
        /// </summary>
        private ICartesianSeriesDataModel series;

        public abstract double? _value();

        public _ValuePointDataModel(ICartesianPlotDataModel plot, ICartesianGroupDataModel group, IDataSlices dataSlices, IDimensionValue xValue, List<IDimensionValue> yValues, IDetailValue detailValue) : base(dataSlices)
        {
            this.plot = plot;
            this.group = group;
            this.xValue = xValue;
            this.yValues = yValues;
            this.detailValue = detailValue;
            // Values are generated before the item, because the range item reads the bounds that
            // _generateValues sets.
            _generateValues();
            _generateItem();
        }

        public ICartesianPlotDataModel _plot()
        {
            return plot;
        }

        public ICartesianSeriesDataModel _getSeries()
        {
            return this.series;
        }

        public void _setSeries(ICartesianSeriesDataModel value)
        {
            this.series = value;
        }

        public ICartesianGroupDataModel _group()
        {
            return group;
        }

        public IDimensionValue _xValue()
        {
            return xValue;
        }

        public List<IDimensionValue> _yValues()
        {
            return yValues;
        }

        public IDetailValue _detailValue()
        {
            return detailValue;
        }

        /// <summary>
        /// The x value goes to the group's x dimension and every y value goes to the y dimension,
        /// so a filtered point drops out of both.
        /// </summary>
        protected override void _onFilteredChanged(bool filtered)
        {
            var xDimension = _group()._x();
            var yDimension = _group()._y();
            _updateDimension(xDimension, xValue, filtered);
            foreach (var i in _yValues())
            {
                _updateDimension(yDimension, i, filtered);
            }
        }

        /// <summary>
        /// Dimensions that are not linear are left alone.
        /// </summary>
        private void _updateDimension(IDimension dimension, IDimensionValue value, bool filtered)
        {
            var linearDimension = dimension as ILinearDimension;
            if (linearDimension == null)
            {
                return;
            }

            if (filtered)
            {
                var modifiableDimension = linearDimension as IValueModifiableDimension;
                // On filtering, the range is cleared only when the removal reports that it
                // succeeded.
                if (modifiableDimension != null && modifiableDimension._removeValue(value))
                {
                    _resetRange(linearDimension);
                }
            }
            else
            {
                var modifiableDimension = linearDimension as IValueModifiableDimension;
                if (modifiableDimension != null)
                {
                    modifiableDimension._addValue(value);
                }

                // When a point is shown again, the range is cleared even if the dimension cannot
                // accept added values.
                _resetRange(linearDimension);
            }
        }

        /// <summary>
        /// Sets min and max to null, which clears the range that was held before.
        /// </summary>
        private void _resetRange(ILinearDimension linearDimension)
        {
            linearDimension._setMin(null);
            linearDimension._setMax(null);
        }

        protected virtual void _generateValues()
        {
        }

        /// <summary>
        /// Without an x value, no fields are written to the item.
        /// </summary>
        protected virtual void _generateItem()
        {
            if (this.xValue == null)
            {
                return;
            }

            var cartesianPlotDefinition = _plot()._cartesianPlotDefinition();
            var valueDefinitions = cartesianPlotDefinition._valueDefinitions();
            var cartesianCategoryEncodingDefinition = cartesianPlotDefinition._encodingsDefinition._getCartesianCategoryEncodingDefinition();
            if (cartesianCategoryEncodingDefinition != null)
            {
                // Only the first hierarchical grouping receives the x value. The return that
                // follows means the xy-style value definitions are not checked when a category
                // encoding exists.
                var firstGroupDefinition = cartesianCategoryEncodingDefinition._hierarchicalGroupingDefinitions[0];
                var firstGroupFieldName = firstGroupDefinition._dataFieldDefinition._dataField._name;
                _item().set(firstGroupFieldName, this.xValue.rawValue);
                return;
            }

            if (valueDefinitions == null || valueDefinitions.Length == 0)
            {
                return;
            }

            // Every xy-style definition that has an x field writes the x raw value. If several
            // definitions share a field name, the same value is set again.
            foreach (var valueDefinition in valueDefinitions)
            {
                var xyStyleValueEncodingDefinition = valueDefinition as IXyStyleValueEncodingDefinition;
                if (xyStyleValueEncodingDefinition == null)
                {
                    continue;
                }

                var xFieldEncodingDefinition = xyStyleValueEncodingDefinition._getXFieldEncodingDefinition();
                if (xFieldEncodingDefinition == null)
                {
                    continue;
                }

                var item = _item();
                var dataFieldName = xFieldEncodingDefinition._getXDataFieldDefinition()._dataField._name;
                item.set(dataFieldName, this.xValue.rawValue);
            }
        }
    }
}
