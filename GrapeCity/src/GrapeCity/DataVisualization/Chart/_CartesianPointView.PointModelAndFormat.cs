/*
 * Exposes a cartesian chart point to the model and formatting layers: it looks up data values by
 * property name, decides visibility under scale filtering, reports neighbours and extremes within
 * its series, and supplies default number formats for the percentage tokens. Most answers come
 * from the owning series, group and plot views, and all formatting comes from the plot view's
 * string formatting object. Changing the waterfall type flags the plot area's data as dirty. The
 * category and detail builders consume the leading path segment, so callers pass the remaining
 * path on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _CartesianPointView : _BasePointView<ICartesianSeriesView>, ICartesianPointView
    {
        /// <summary>
        /// Returns null when no data model is attached. Otherwise it takes the data model's value
        /// map and, when the plot defines detail fields, overwrites the first detail field's entry
        /// with this point's detail key before looking up the requested name. A lookup by that
        /// field's name therefore yields the point's own detail key.
        /// </summary>
        public Options.DataValueType _getPointPathPropertyValue(string pointPathPropertyName)
        {
            if (_getCartesianPointDataModel() == null)
                return null;
            var dataMdInf = _getCartesianPointDataModel().GetDataValueTypes();
            var plotDef = _getCartesianPlotView()._getCartesianPlotDefinition();
            if (plotDef._detailDefinitions() != null && plotDef._detailDefinitions().Count > 0)
            {
                var name = plotDef._detailDefinitions()[0]._dataFieldDefinition._dataField._name;
                dataMdInf.set(name, GetDetailKey());
            }
            return dataMdInf.get(pointPathPropertyName);
        }

        public override bool _isVisible()
        {
            // A null filter type means no scale filtering applies, so the base rule decides; any
            // type other than FilterIn hides the point.
            if (_dataScaleFilteredType != null && _dataScaleFilteredType != _DataScaleFilteredType.FilterIn)
                return false;
            return base._isVisible();
        }

        public string waterfallType
        {
            get => _getWaterfallPointType();
            set
            {
                // The dirty flag is raised only on a real change, so assigning the current value
                // again does not force the plot area to refresh its data.
                if (_getWaterfallPointType() != value)
                {
                    _setWaterfallPointType(value);
                    _getPlotView()._getLayoutView()._getPlotAreaView()._isDataDirty = true;
                }
            }
        }

        #region IPointModel

        public string valueDefinition => _getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition()._getIdentifier();

        public Options.DataValueType detail => GetDetailKey();

        public Options.DataValueType dimension => _getXValue();

        public double? value => _getCartesianPointDataModel()?._value();

        public ISeriesModel series => _ownerView as ISeriesModel;

        public int index => (int)_index();

        /// <summary>
        /// Neighbours are found by position in the series' point view list; the first point has no
        /// previous point and the last has no next, so both return null there.
        /// </summary>
        public ICartesianPointModel previous => _index() > 0 ? _CartesianPlotViewModelUtility._toCartesianPointModel(_getCartesianSeriesView()._getCartesianPointViews().get(_index() - 1)) : null;

        public ICartesianPointModel next => _index() < _getCartesianSeriesView()._getCartesianPointViews().Count - 1 ? _CartesianPlotViewModelUtility._toCartesianPointModel(_getCartesianSeriesView()._getCartesianPointViews().get(_index() + 1)) : null;

        public virtual bool isMax
        {
            get
            {
                // Only points backed by an x-y value data model can be an extreme, and filtered
                // points never count.
                if (!(_getCartesianPointDataModel() is IXyValuePointDataModel))
                    return false;
                var search = new MaxPointSearch();
                if (_isFiltered())
                    return false;
                // A missing value is compared as 0. The point is the maximum when no point view in
                // the series satisfies the search built from this limit.
                search.Limit = _value() ?? 0;
                return !_getCartesianSeriesView()._getCartesianPointViews().some(search.Matches);
            }
        }

        public virtual bool isMin
        {
            get
            {
                if (!(_getCartesianPointDataModel() is IXyValuePointDataModel))
                    return false;
                var search = new MinPointSearch();
                if (_isFiltered())
                    return false;
                // Same rule as isMax, with the min search: a missing value is compared as 0, and
                // the point is the minimum when no point view in the series matches.
                search.Limit = _value() ?? 0;
                return !_getCartesianSeriesView()._getCartesianPointViews().some(search.Matches);
            }
        }

        public double? offset
        {
            get => Offset;
            set => Offset = value;
        }

        #endregion

        public override IViewModel parent => _getCartesianSeriesView();

        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            // Token expressions are matched by their token, and any other expression by its raw
            // syntax text.
            var expression = syntaxExpression is ITokenSyntaxExpression
                ? ((ITokenSyntaxExpression)syntaxExpression).token
                : syntaxExpression.syntaxExpression;
            // All three percentage expressions get the plot's default number format with the flag
            // set to true; any other expression returns null, so no default applies.
            switch (expression)
            {
                case "PercentagePlot":
                    {
                        return _getCartesianPlotView()._stringFormatting().defaultFormat(Options.DataType.Number, true);
                    }
                case "PercentageCategory":
                    {
                        return _getCartesianPlotView()._stringFormatting().defaultFormat(Options.DataType.Number, true);
                    }
                case "PercentageDetail":
                    {
                        return _getCartesianPlotView()._stringFormatting().defaultFormat(Options.DataType.Number, true);
                    }
            }
            return null;
        }

        public string _getDefaultFormatType()
        {
            {
                {
                    {
                        return null;
                    }
                }
            }
        }
        


        public IStringFormatting _getStringFormatting()
        {
            {
                {
                    {
                        return _getCartesianPlotView()._stringFormatting();
                    }
                }
            }
        }
        

        #region private

        private object ResolveValuePath(object target, List<string> paths)
        {
            // A null or empty path list raises UnexpectedEmptyArray rather than returning a value.
            if (paths == null || paths.Count <= 0) throw new RuntimeError(ErrorCode.UnexpectedEmptyArray, paths);
            foreach (string item in paths)
            {
                return new _AnyValueBinding(item)._getValue(target);
            }
            throw new RuntimeError(ErrorCode.UnexpectedEmptyArray, paths);
        }

        private IValue BuildCategoryValueInfo(List<string> path)
        {
            double? r;
            // Shift removes the first segment from the caller's list. For example, ["value"]
            // leaves the list empty and returns the category ratio.
            string key = path.shift();
            switch (key)
            {
                case "name":
                    {
                        return new _DataValueInfo((Options.DataValueType)"PercentageCategory", _getCartesianPlotView()._stringFormatting());
                    }
                case "value":
                    {
                        // When no ratio can be computed, null is returned instead of a value
                        // wrapper.
                        r = GetValueRatioByCategory();
                        if (r == null)
                            return null;
                        return new _DataValueInfo((Options.DataValueType)r, _getCartesianPlotView()._stringFormatting());
                    }
            }
            return null;
        }

        private IValue BuildDetailValueInfo(List<string> path)
        {
            double? r;
            // Same segment handling as the category builder: "name" gives the PercentageDetail
            // label, "value" the ratio across details, and any other key gives null.
            string key = path.shift();
            switch (key)
            {
                case "name":
                    {
                        return new _DataValueInfo((Options.DataValueType)"PercentageDetail", _getCartesianPlotView()._stringFormatting());
                    }
                case "value":
                    {
                        r = GetValueRatioByDetails();
                        if (r == null)
                            return null;
                        return new _DataValueInfo((Options.DataValueType)r, _getCartesianPlotView()._stringFormatting());
                    }
            }
            return null;
        }
        #endregion
    }
}
