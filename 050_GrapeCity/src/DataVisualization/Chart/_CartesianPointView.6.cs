/*
 * Exposes a cartesian data point to the model and expression layers: its waterfall type, its
 * neighbours in the series, whether it holds the series maximum or minimum, its visibility under
 * data-scale filtering, and the values that point-path expressions and percentage tokens resolve
 * to. Each answer is read on demand from the point's data model, its series view or its plot view
 * rather than cached here. Changing waterfallType is the one write that reaches beyond the point,
 * because it flags the plot area's data as dirty.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TypeScript;
    using GrapeCity.DataVisualization.TypeScript;
    using GrapeCity.DataVisualization.Options;
    using GrapeCity.ActiveReports;
    using System.Text.Json;

    /** @ignore */
    public abstract partial class _CartesianPointView : _BasePointView<ICartesianSeriesView>, ICartesianPointView, IPointView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, IIdentityView, ISupportConditionalFormattingRuleView, IBoundRectangle, IAnimationView, IViewModel, IModel, ICartesianPointModel, IPointModel, IWaterfallPointModel, IQueryShowTooltipModel, IShowTrackerViewModel, IShowViewModel, IQueryShowTrackerViewModel, IQueryShowViewModel<IShowTrackerViewModel>, IPointPathExpressionAdapter, ITemplateProxy, ITokenProxy, IIdentifierProxy, ITextFormatProxy
    {
        public string _getWaterfallPointType()
        {
            return tdk;
        }

        public DataValueType _getPointPathPropertyValue(string pointPathPropertyName)
        {
            // Without a data model there is no item to read from, so every property name resolves
            // to null.
            if (_getCartesianPointDataModel() == null)
            {
                return null;
            }
            var pointPath = _getCartesianPointDataModel()._item();
            var plotDefinition = _getCartesianPlotView()._getCartesianPlotDefinition();
            // Only the first detail definition is used: its data field name receives the value of
            // i() on the item before the lookup, so a property named after that field reads that
            // value.
            if (plotDefinition._detailDefinitions() != null && plotDefinition._detailDefinitions().Count > 0)
            {
                var dataField = plotDefinition._detailDefinitions().get(0)._dataFieldDefinition._dataField._name;
                pointPath.set(dataField, this.i());
            }
            return pointPath.get(pointPathPropertyName);
        }

        public override bool _isVisible()
        {
            // A point with no filter type, or with FilterIn, defers to the base visibility rule;
            // any other filter type hides it whatever the base would say.
            if (!_dataScaleFilteredType.HasValue || _dataScaleFilteredType == _DataScaleFilteredType.FilterIn)
            {
                return base._isVisible();
            }
            return false;
        }

        #region property of ICartesianPointModel

        /** @public @property */
        public string waterfallType
        {
            get
            {
                return _getWaterfallPointType();
            }
            set
            {
                // Assigning the current value is a no-op, so the plot area's dirty flag is only
                // raised by a real change.
                if (_getWaterfallPointType() != value)
                {
                    _setWaterfallPointType(value);
                    _getPlotView()._getLayoutView()._getPlotAreaView()._isDataDirty = true;
                }
            }
        }

        /** @public @property */
        public string valueDefinition { get => _getCartesianGroupView()._getCartesianGroupDataModel()._yValueDefinition()._getIdentifier(); }

        /** @public @property */
        public DataValueType detail { get => this.i(); }

        /** @public @property */
        public DataValueType dimension { get => _getXValue(); }

        /**
        * Returns the value of the data point.
        * @property @public
        */
        public double? value
        {
            get
            {
                var dataItem = _getCartesianPointDataModel();
                // Null when the point has no data model; otherwise the data model's own value.
                return dataItem?._value();
            }
        }

        /**
        * The series instance to which the point belongs.
        * If this object does not belong to any series, this property is null.
        * @public @property
        */
        public ISeriesModel series
        {
            get
            {
                // Null when the owner view does not implement ISeriesModel.
                if (_ownerView is ISeriesModel)
                {
                    return (_ownerView as ISeriesModel);
                }
                return null;
            }
        }

        /**
        * Gets the index of this object within the series.
        * @public @property
        */
        public int index
        {
            get
            {
                return _index();
            }
        }

        /** @public @property */
        public ICartesianPointModel previous
        {
            get
            {
                // The first point, at index 0, has no previous point and returns null; otherwise
                // the neighbour at index - 1 in the series' point list is converted to a model.
                double index = _index();
                if (index > 0)
                {
                    return _CartesianPlotViewModelUtility._toCartesianPointModel(_getCartesianSeriesView()._getCartesianPointViews().get(index - 1));
                }
                return null;
            }
        }

        /** @public @property */
        public ICartesianPointModel next
        {
            get
            {
                double index = _index();
                // The last point returns null: with 5 points, index 4 is not below 4, so only
                // indices 0 to 3 have a next point.
                if (index < _getCartesianSeriesView()._getCartesianPointViews().Count - 1)
                {
                    return _CartesianPlotViewModelUtility._toCartesianPointModel(_getCartesianSeriesView()._getCartesianPointViews().get(index + 1));
                }
                return null;
            }
        }

        /** @public @virtual @property */
        public virtual bool isMax
        {
            get
            {
                // Only xy-value data models can be a maximum; filtered points never are.
                if (!(_getCartesianPointDataModel() is IXyValuePointDataModel))
                {
                    return false;
                }
                if (_isFiltered())
                {
                    return false;
                }
                // A null value counts as 0. The point is the maximum when no point in the series
                // has a larger value, so ties all qualify: with values 3, 7, 7 both 7s report
                // true. Comparing against itself never fails the test because a value is not less
                // than itself.
                double number = _value() == null ? 0 : (double)_value();
                return !_getCartesianSeriesView()._getCartesianPointViews().some(otherPoint => number < _getCartesianSeriesView()._getValueOfPoint(otherPoint));
            }
        }

        /** @public @virtual @property */
        public virtual bool isMin
        {
            get
            {
                if (!(_getCartesianPointDataModel() is IXyValuePointDataModel))
                {
                    return false;
                }
                if (_isFiltered())
                {
                    return false;
                }
                // Mirror of isMax with a null value counted as 0: with values 3, 7, 3 both 3s
                // report true, and a null-valued point is the minimum whenever every other value
                // is at least 0.
                double number = _value() == null ? 0 : (double)_value();
                return !_getCartesianSeriesView()._getCartesianPointViews().some(otherPoint => number > _getCartesianSeriesView()._getValueOfPoint(otherPoint));
            }
        }

        #endregion property of ICartesianPointModel

        public override IViewModel parent
        {
            get
            {
                // The parent is always the cartesian series view, which may differ from the owner
                // view that series reads.
                return _getCartesianSeriesView();
            }
        }

        #region implement of IPointPathExpressionAdapter

        /** @ignore */
        public double? offset
        {
            get { return tdj; }
            set { tdj = value; }
        }

        /** @ignore */
        public string _getDefaultFormat(ISyntaxExpression syntaxExpression)
        {
            string token = null;
            // Token expressions are matched by their token and all others by their raw expression
            // text.
            switch (syntaxExpression)
            {
                case ITokenSyntaxExpression _:
                    token = (syntaxExpression as ITokenSyntaxExpression).token;
                    break;
                default:
                    token = syntaxExpression.syntaxExpression;
                    break;
            }
            switch (token)
            {
                // Only the three percentage tokens get a default number format from the plot's
                // string formatting; any other token yields null so no default applies.
                case "PercentageCategory":
                case "PercentageDetail":
                case "PercentagePlot":
                    return _getCartesianPlotView()._stringFormatting().defaultFormat(DataType.Number, true);
            }
            return null;
        }

        /** @ignore */
        public string _getDefaultFormatType()
        {
            return null;
        }

        /** @ignore */
        public IStringFormatting _getStringFormatting()
        {
            return _getCartesianPlotView()._stringFormatting();
        }

        private object _getItemValue(object item, List<string> path)
        {
            // A null or empty path throws; when there are several segments, only the first is used
            // to read the item.
            if (path == null || path.Count <= 0)
            {
                throw new RuntimeError(ErrorCode.UnexpectedEmptyArray, new object[] { path });
            }
            return new _AnyValueBinding(path[0])._getValue(item);
        }

        private IValue _getCategoryValue(List<string> path)
        {
            // shift removes the first segment from the caller's list, so the path is consumed as
            // it is read.
            switch (path.shift())
            {
                case "name":
                    {
                        // The name resolves to the literal token PercentageCategory, which
                        // _getDefaultFormat recognises, wrapped with the plot's string formatting.
                        return new _DataValueInfo((DataValueType)"PercentageCategory", _getCartesianPlotView()._stringFormatting());
                    }
                case "value":
                    {
                        // When f() gives no value the result is null rather than an empty value
                        // info.
                        double? value = f();
                        if (!value.HasValue)
                        {
                            return null;
                        }
                        return new _DataValueInfo((DataValueType)value, _getCartesianPlotView()._stringFormatting());
                    }
                default:
                    {
                        // Segments other than name and value resolve to null.
                        return null;
                    }
            }
        }

        private IValue _getDetailValue(List<string> path)
        {
            switch (path.shift())
            {
                case "name":
                    {
                        // Same scheme as _getCategoryValue, but the name is the PercentageDetail
                        // token, which also maps to a default number format.
                        return new _DataValueInfo((DataValueType)"PercentageDetail", _getCartesianPlotView()._stringFormatting());
                    }
                case "value":
                    {
                        // When e() gives no value the result is null, as in the category case.
                        double? value = e();
                        if (!value.HasValue)
                        {
                            return null;
                        }
                        return new _DataValueInfo((DataValueType)value, _getCartesianPlotView()._stringFormatting());
                    }
                default:
                    {
                        return null;
                    }
            }
        }
        #endregion implement of IPointPathExpressionAdapter
    }
}
