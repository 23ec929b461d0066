/*
 * Base view for one series in a parallel plot. The constructor builds a point view for each
 * parallel point of the series data model through the subclass factory, and layout hands the
 * series rectangle to each point view in turn. Styles are built up in layers: the default and
 * color hooks, then the option styles, then selection and hover state. The series style option
 * model pushes each changed property down to every point view's style, so an edit at series level
 * reaches all points. Accessors expose the data model, the owner plot view, the point views and
 * whether any point is selected.
 */
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseParallelSeriesView<TOwnerView, TPointView, TSeriesDataModel> : _BaseSeriesView<TOwnerView, TPointView, TSeriesDataModel>, IParallelSeriesView, ISupportConditionalFormattingRuleView, IParallelSeriesModel
        where TOwnerView : IParallelPlotView
        where TPointView : IParallelPointView
        where TSeriesDataModel : IParallelSeriesDataModel
    {
        /// <summary>
        /// Return null to leave a point out; _createPointViews drops null results.
        /// </summary>
        protected abstract TPointView _createPointView(IParallelPointDataModel point);

        public _BaseParallelSeriesView(TOwnerView plotView, TSeriesDataModel data) : base(plotView, data)
        {
            // This runs inside the base-class constructor, so _createPointView overrides are
            // called before any subclass constructor body has run.
            foreach (var point in _createPointViews(data._getParallelPoints()))
            {
                _pointViews.push(point);
            }
        }

        protected override string _createIdentityContent()
        {
            return "";
        }

        protected override _DataPointStyleOptionModel _createStyleModel()
        {
            var model = _dataModel;
            var optionModel = new _DataPointStyleOptionModel(model._getSeriesStyle());
            // When a property changes on the series option model, the value at that path is read
            // back from the model and written onto each point view's style. Points with no style
            // are skipped, and nothing is written when the path is null.
            optionModel.propertyChanged = new _PropertyChangedEventHandler((_NotifyPropertyChange target, string propertyPath) =>
            {
                foreach (var pointView in _pointViews)
                {
                    var pointStyle = pointView.style;
                    if (pointStyle == null || propertyPath == null)
                    {
                        continue;
                    }
                    _NativeExtension.setPropertyValue(pointStyle, propertyPath, _NativeExtension.getPropertyValue(optionModel, propertyPath));
                }
            });
            return optionModel;
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // The series keeps a clone of the rectangle, while each point is laid out against the
            // full rectangle that was passed in, not a slice of it.
            _updateRectangle(rectangle.clone());
            foreach (var point in _pointViews)
            {
                point._layout(render, rectangle, context);
            }
        }

        protected List<TPointView> _createPointViews(IParallelPointDataModel[] points)
        {
            var pointViews = new List<TPointView>();
            var pointArray = points;
            var pointIndex = 0;
            // Points are visited in array order, so the point views keep the data order. Null
            // views are skipped, and an empty array gives an empty list.
            while (pointIndex < pointArray.Length)
            {
                var point = pointArray[pointIndex];
                var pointView = _createPointView(point);
                if (pointView != null)
                {
                    pointViews.push(pointView);
                }
                pointIndex++;
            }
            return pointViews;
        }

        /// <summary>
        /// The steps run in this order so that each later layer is applied on top of the earlier
        /// ones, with state-based styles going last.
        /// </summary>
        protected void _applyStyle(IStyle style, IRenderContext context)
        {
            _applyDefaultStyle(style);
            _applyColor(style);
            _applyDataPointStyle(style);
            _applyDataPointStyleContext(style, context);
        }

        /// <summary>
        /// Hook that does nothing by default; subclasses can set base style values here before any
        /// options are applied.
        /// </summary>
        protected virtual void _applyDefaultStyle(IStyle style)
        {

        }

        /// <summary>
        /// Hook that does nothing by default; subclasses can set series or point color here, ahead
        /// of the option styles.
        /// </summary>
        protected virtual void _applyColor(IStyle style)
        {

        }

        protected void _applyDataPointStyle(IStyle style)
        {
            // Layers run from general to specific: the global config style, then the plot config
            // style, then this series' style, then the internal style.
            _OptionUtility._applyStyleOption(style, _getDefinition()._dvConfigOption.style);
            _OptionUtility._applyDataPointStyleOption(style, _getDefinition()._plotConfigOption.style);
            _OptionUtility._applyDataPointStyleOption(style, _dataModel._getSeriesStyle());
            _OptionUtility._applyDataPointStyleOption(style, _internalStyle());
        }

        protected void _applyDataPointStyleContext(IStyle style, IRenderContext context)
        {
            // Selected and unselected styles apply only while something in the plot area is
            // selected. With no selection, neither is applied.
            if (context.hasSelectionInPlotArea)
            {
                if (_isSelected())
                {
                    _OptionUtility._applyDataPointStyleOption(style, _getParallelPlotView()._getDefinition()._dvConfigOption.selectedStyle);
                    _OptionUtility._applyDataPointStyleOption(style, _getParallelPlotView()._getDefinition()._plotConfigOption.selectedStyle);
                    if (context.apiSelectedStyle != null)
                    {
                        // A selected style supplied through the API is applied after both config
                        // selected styles.
                        _OptionUtility._applyDataPointStyleOption(style, context.apiSelectedStyle);
                    }
                }
                else
                {
                    _OptionUtility._applyDataPointStyleOption(style, _getParallelPlotView()._getDefinition()._dvConfigOption.unselectedStyle);
                    _OptionUtility._applyDataPointStyleOption(style, _getParallelPlotView()._getDefinition()._plotConfigOption.unselectedStyle);
                }
            }
            // Hover styling is checked apart from selection and applied after it. Only the plot
            // config hover style is used.
            if (_isHover())
            {
                _OptionUtility._applyDataPointStyleOption(style, _getParallelPlotView()._getDefinition()._plotConfigOption.hoverStyle);
            }
        }

        public override ISeriesStyleOption _getSeriesStyle()
        {
            return _dataModel._getSeriesStyle();
        }

        public override IDetailValue _getDetailValue()
        {
            return _dataModel._getDetailValue();
        }

        public IParallelSeriesDataModel _getParallelSeriesDataModel()
        {
            return (IParallelSeriesDataModel)_dataModel;
        }

        public override IPlotView _getPlotView()
        {
            return (IPlotView)_ownerView;
        }

        public IParallelPlotView _getParallelPlotView()
        {
            return (IParallelPlotView)_ownerView;
        }

        public IParallelPointView[] _getParallelPointViews()
        {
            // Builds a new array of the current point views typed as IParallelPointView.
            return _pointViews.asArray<IParallelPointView>().toArray();
        }

        public bool _hasSelectedPointView()
        {
            var foundSelected = false;
            // The loop stops at the first selected point view. It returns false when there are no
            // point views or none is selected.
            foreach (var pointView in _pointViews)
            {
                var selectable = (ISelectableView)pointView;
                if (selectable != null && selectable._isSelected())
                {
                    foundSelected = true;
                    break;
                }
            }
            return foundSelected;
        }

        public GrapeCity.DataVisualization.Options.DataValueType detail
        {
            get
            {
                // Gives the key of the series' detail value, or null when the series has no detail
                // value.
                var keyProvider = (IDetailValue)_dataModel._getDetailValue();
                if (keyProvider != null)
                {
                    return keyProvider._key();
                }
                return null;
            }
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Interfaces are looked up by name: "IParallelSeriesModel" returns this view, and any
            // other name is passed to the base class.
            if (name == "IParallelSeriesModel")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}
