/*
 * Models data points on a Cartesian plot and fills each point's field-name-to-value item
 * dictionary. The abstract base keeps the plot, group, x value, y values and detail, then its
 * constructor runs _generateValues followed by _generateItem, so subclasses can derive numbers
 * before the item is filled. The base writes the x raw value into the dictionary from
 * GetDataValueTypes, and the range subclass adds lower and upper raw values taken from the first
 * two y values. When a point's filtered state changes, its values are added to or removed from the
 * group's linear dimensions, whose min and max are then cleared.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _RangeValuePointDataModel : _ValuePointDataModel, IRangeValuePointDataModel
    {
        private IDimensionValue _lower;
        private IDimensionValue _upper;
        private double? _lowerValue;
        private double? _upperValue;

        /// <summary>
        /// _lower stays null when fewer than two y values were supplied, and reading this property
        /// then throws NullReferenceException; the same holds for upper.
        /// </summary>
        public DataValueType lower { get { return this._lower.rawValue; } }
        public DataValueType upper { get { return this._upper.rawValue; } }

        /// <summary>
        /// Returns the span upper minus lower, with a null bound read as 0, so the result is never
        /// null. Example: lower 3 and upper 10 give 7; upper 10 with no lower gives 10.
        /// </summary>
        public override double? _value()
        {
            var mesv = this._upperValue != null ? (double)this._upperValue : 0;
            var asc = this._lowerValue == null ? 0 : (double)this._lowerValue;
            return (mesv - asc);
        }

        public double? _getLower()
        {
            return this._lowerValue;
        }

        /// <summary>
        /// Stores the number that _getLower and _value read, then forwards it to the lower
        /// dimension value when one exists.
        /// </summary>
        public void _setLower(double? value)
        {
            this._lowerValue = value;
            if (this._lower != null)
            {
                this._lower._updatevalue(value);
            }
        }

        public double? _getUpper()
        {
            return this._upperValue;
        }

        public void _setUpper(double? value)
        {
            this._upperValue = value;
            if (this._upper != null)
            {
                this._upper._updatevalue(value);
            }
        }

        /// <summary>
        /// Only forwards the number to the dimension value; unlike _setUpper, it leaves _upperValue
        /// unchanged, so _getUpper and _value keep the old number.
        /// </summary>
        public void _updateUpperDimensionValue(double? value)
        {
            if (this._upper != null)
            {
                this._upper._updatevalue(value);
            }
        }

        public void _updateLowerDimensionValue(double? value)
        {
            if (this._lower != null)
            {
                this._lower._updatevalue(value);
            }
        }

        /// <summary>
        /// Runs from the base constructor, before this class's constructor body. Index 0 is the
        /// lower bound and index 1 the upper; any further y values are ignored here. With zero or
        /// one y value, both bounds and their numbers are cleared.
        /// </summary>
        protected override void _generateValues()
        {
            base._generateValues();
            var vals = this._yValues();
            if (vals.Count > 1)
            {
                this._lower = vals[0];
                this._upper = vals[1];
                this._lowerValue = this._lower._value();
                this._upperValue = this._upper._value();
            }
            else
            {
                this._lower = null;
                this._upper = null;
                this._lowerValue = null;
                this._upperValue = null;
            }
        }

        /// <summary>
        /// The base call writes the x field first. The lower and upper fields are added only when
        /// the group's y definition is a range encoding and both bounds were found by
        /// _generateValues.
        /// </summary>
        protected override void _generateItem()
        {
            base._generateItem();
            var yDefintern = _group()._yValueDefinition();
            IRangeValueEncodingDefinition rangeDef = yDefintern as IRangeValueEncodingDefinition;
            if (rangeDef != null && this._lower != null && this._upper != null)
            {
                var item = this.GetDataValueTypes();
                DictionaryExtension.set(item, rangeDef._lowerFieldDefinition._dataField._name, this._lower.rawValue);
                DictionaryExtension.set(item, rangeDef._upperFieldDefinition._dataField._name, this._upper.rawValue);
            }
        }

        public _RangeValuePointDataModel(ICartesianPlotDataModel plot, ICartesianGroupDataModel group, IDataSlices dataSlices, IDimensionValue xValue, List<IDimensionValue> yValues, IDetailValue detailValue)
            : base(plot, group, dataSlices, xValue, yValues, detailValue)
        {
        }
    }

    public abstract class _ValuePointDataModel : _PointDataModel, ICartesianPointDataModel
    {
        private readonly ICartesianPlotDataModel plot;
        private readonly ICartesianGroupDataModel group;
        private readonly IDetailValue detail;
        private readonly IDimensionValue xValue;
        private readonly List<IDimensionValue> yValues;
        private ICartesianSeriesDataModel series;

        public abstract double? _value();

        public _ValuePointDataModel(ICartesianPlotDataModel plot, ICartesianGroupDataModel group, IDataSlices dataSlices, IDimensionValue xValue, List<IDimensionValue> yValues, IDetailValue detailValue)
            : base(dataSlices)
        {
            // Every field is assigned before the virtual calls below, because _generateValues
            // reads _yValues and _generateItem reads _plot, _group and xValue.
            this.plot = plot;
            this.group = group;
            this.xValue = xValue;
            this.yValues = yValues;
            detail = detailValue;
            _generateValues();
            _generateItem();
        }

        public ICartesianPlotDataModel _plot()
        {
            var _ = this.plot;
            return _;
        }

        public ICartesianSeriesDataModel _getSeries()
        {
            var _ = this.series;
            return _;
        }
        public void _setSeries(ICartesianSeriesDataModel value)
        {
            this.series = value;
        }

        public ICartesianGroupDataModel _group()
        {
            var _ = this.group;
            return _;
        }

        public IDimensionValue _xValue()
        {
            var _ = this.xValue;
            return _;
        }

        public List<IDimensionValue> _yValues()
        {
            var _ = this.yValues;
            return _;
        }

        public IDetailValue _detailValue()
        {
            var _ = this.detail;
            return _;
        }

        /// <summary>
        /// Pushes the x value into the group's X dimension and each y value into its Y dimension,
        /// using the same filtered flag for all of them.
        /// </summary>
        protected override void _onFilteredChanged(bool filtered)
        {
            var xDim = this._group().X();
            var yDim = this._group().Y();
            this._updateDimension(xDim, this.xValue, filtered);
            foreach (var yValue in this._yValues())
            {
                this._updateDimension(yDim, yValue, filtered);
            }
        }

        /// <summary>
        /// Dimensions that are not linear are skipped. When unfiltered, the value is added if the
        /// dimension accepts changes, and min and max are cleared in every case. When filtered,
        /// they are cleared only if _removeValue reports that a value was removed.
        /// </summary>
        private void _updateDimension(IDimension dim, IDimensionValue value, bool filtered)
        {
            if (!(dim is ILinearDimension))
                return;
            var loca = dim as ILinearDimension;
            if (!filtered)
            {
                if (loca is IValueModifiableDimension)
                {
                    ((IValueModifiableDimension)loca)._addValue(value);
                }
                this._resetDim(loca);
            }
            else if (loca is IValueModifiableDimension && ((IValueModifiableDimension)loca)._removeValue(value))
            {
                this._resetDim(loca);
            }
        }

        private void _resetDim(ILinearDimension dim)
        {
            dim._setMin(null);
            dim._setMax(null);
        }

        protected virtual void _generateValues()
        {
        }

        /// <summary>
        /// A point with no x value writes nothing. A category encoding takes precedence: the x raw
        /// value goes under the first hierarchical grouping's field name, and the method returns
        /// without looking at the value definitions. Otherwise, every xy-style value definition
        /// that has an x field gets the x raw value under that field's name.
        /// </summary>
        protected virtual void _generateItem()
        {
            if (this.xValue == null)
                return;
            var dat = _plot()._cartesianPlotDefinition();
            var valDef = dat._valueDefinitions();
            var catDef = dat._encodingsDefinition._getCartesianCategoryEncodingDefinition();
            if (catDef != null)
            {
                string name = ArrayExtension.get(catDef._hierarchicalGroupingDefinitions, 0)._dataFieldDefinition._dataField._name;
                DictionaryExtension.set(this.GetDataValueTypes(), name, this.xValue.rawValue);
                return;
            }
            if (valDef == null || valDef.Length == 0)
                return;
            for (int y = 0; y < valDef.Length; y++)
            {
                var s = valDef[y];
                if (s is IXyStyleValueEncodingDefinition)
                {
                    var xStyleVal = (s as IXyStyleValueEncodingDefinition)._getXFieldEncodingDefinition();
                    if (xStyleVal != null)
                    {
                        Dictionary<string, DataValueType> item = this.GetDataValueTypes();
                        string nam = xStyleVal._getXDataFieldDefinition()._dataField._name;
                        DictionaryExtension.set(item, nam, this.xValue.rawValue);
                    }
                }
            }
        }
    }
}
