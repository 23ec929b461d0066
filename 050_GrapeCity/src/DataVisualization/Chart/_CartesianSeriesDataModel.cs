/*
 * Models one series of a Cartesian plot: the points under one detail value (or none) and one
 * group's Y value definition. The constructor stores the group and detail value before it looks up
 * the matching series style, since that lookup reads both. Points start as an empty list filled
 * elsewhere through points(), and the gradient color scale is set through its setter. Helpers
 * answer null-value questions over the points and merge series-level and plot-level options.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianSeriesDataModel : _SeriesDataModel, ICartesianSeriesDataModel, IGrouping<DataValueType>
    {
        private readonly ICartesianGroupDataModel _group1;
        private readonly IDetailValue _detailValue1;
        private int? _index1 = null;
        private readonly List<ICartesianPointDataModel> _points1;
        private readonly ISeriesStyleOption seriesStyle;
        private ILinearGradientColorScale _colorScale = null;

        public override List<IPointDataModel> _points()
        {
            // Exposes the Cartesian point list as base point models for the abstract _points()
            // contract.
            return this.points().asArray<IPointDataModel>();
        }

        public List<ICartesianPointDataModel> points()
        {
            return this._points1;
        }

        public ICartesianPlotDataModel plot()
        {
            return this._plot() as ICartesianPlotDataModel;
        }

        public IValueEncodingDefinition _valueDefinition()
        {
            // The group supplies the Y value definition, so every series of a group shares it.
            return this._group()._yValueDefinition();
        }

        public IDetailValue _detailValue()
        {
            return this._detailValue1;
        }

        public ICartesianGroupDataModel _group()
        {
            return this._group1;
        }

        public DataValueType _detail()
        {
            if (this._detailValue1 != null)
            {
                return this._detailValue1._key();
            }
            return null;
        }

        public int _index()
        {
            // Computed once and cached. The series must already be in the plot's series list, or
            // _index1 stays null and reading Value throws.
            if (this._index1 == null)
            {
                var seriesList = this.plot()._seriesList();

                for(var i = 0; i < seriesList.Count(); i++)
                {
                    // Matches by reference, so an equal but distinct series object is not found.
                    if (seriesList[i] == this)
                    {
                        this._index1 = i;
                        break;
                    }
                }
            }
            return this._index1.Value;
        }

        public bool _isNulls()
        {
            // Starts true, so a series with no points counts as all nulls.
            var result = true;

            foreach (var point in this.points())
            {
                var value = point._value();

                if (value != null)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }

        public bool _containsNull()
        {
            // Starts false, so a series with no points contains no null.
            bool result = false;

            foreach (var point in this.points())
            {
                var value = point._value();

                if (value == null)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        public ISeriesStyleOption _seriesStyle()
        {
            return this.seriesStyle;
        }

        public _CartesianSeriesDataModel(ICartesianPlotDataModel plot, ICartesianGroupDataModel group, IDetailValue detailValue, IDataSlices dataSlices) : base(plot, dataSlices)
        {
            // Both fields must be set before _findSeriesStyle runs, because it reads them through
            // _detailValue() and _valueDefinition().
            this._group1 = group;
            this._detailValue1 = detailValue;
            this._points1 = new List<ICartesianPointDataModel>();
            this.seriesStyle = this._findSeriesStyle(plot._definition()._plotConfigOption.seriesStyles);
        }

        protected ISeriesStyleOption _findSeriesStyle(List<ISeriesStyleOption> seriesStyleOptions)
        {
            // The first option that passes both filters wins, so later duplicates are ignored.
            // Example: detail key "A" and value field "Sales" skip an item keyed "B" and take the
            // first item keyed "A" with valueField "Sales".
            foreach (var item in seriesStyleOptions)
            {
                // With no detail value, the key filter is skipped and any key matches.
                if (this._detailValue() != null)
                {
                    if (!_OptionUtility._isDataEqualsConfigData(this._detailValue()._key(), item.key))
                    {
                        continue;
                    }
                }
                // With no value definition, the value-field filter is skipped.
                if (this._valueDefinition() != null)
                {
                    if (this._valueDefinition()._getIdentifier() != item.valueField)
                    {
                        continue;
                    }
                }

                // Returns a clone made by the clone marker, not the configured option.
                return _SeriesStyleOptionCloneMarker._seriesStyleOptionCloneMarker._cloneOf(item);
            }

            // Null means no style matched. Callers such as _symbols then fall back to plot-level
            // options.
            return null;
        }

        public ILinearGradientColorScale _getGradientColorScale()
        {
            return this._colorScale;
        }

        public void _setGradientColorScale(ILinearGradientColorScale value)
        {
            this._colorScale = value;
        }

        public bool? _symbols()
        {
            // symbols
            var symbols1 = this._plot()._definition()._plotConfigOption.symbols;
            var seriesStyle = this._seriesStyle();
            var symbols2 = seriesStyle != null ? seriesStyle.symbols : null;
            // A series-level setting overrides the plot's. With plot true and series false the
            // result is false; with series null it is true.
            return symbols2 ?? symbols1;
        }

        public DataValueType key
        {
            // Serves as the IGrouping key and gives the same value as _detail().
            get
            {
                if (this._detailValue1 != null)
                {
                    return this._detailValue1._key();
                }
                return null;
            }
        }
    }
}
