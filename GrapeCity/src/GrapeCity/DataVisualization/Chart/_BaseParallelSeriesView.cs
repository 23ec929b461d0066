/*
 * Base series view for parallel plots. The constructor builds a view for each parallel point in
 * the series data through the subclass factory, drops null results and stores the rest in
 * _pointViews. Layout hands the series rectangle to every point view in list order. When a
 * property of the series style model changes, the new value is copied to each point view's style.
 * Style is resolved in layers: the general config style, then the plot style, the series style and
 * the internal style, then selection and hover styles, with each layer overriding the ones before
 * it.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _BaseParallelSeriesView<TOwnerView, TPointView, TSeriesDataModel>
        : _BaseSeriesView<TOwnerView, TPointView, TSeriesDataModel>
        , IParallelSeriesView
        , IParallelSeriesModel

        where TOwnerView : IParallelPlotView

        where TPointView : IParallelPointView

        where TSeriesDataModel : IParallelSeriesDataModel
    {
        /// <summary>
        /// Return null to leave a point out. _createPointViews skips null results, so the view list
        /// can be shorter than the data's point list.
        /// </summary>
        protected abstract TPointView _createPointView(IParallelPointDataModel point);

        public _BaseParallelSeriesView(TOwnerView plotView, TSeriesDataModel data) : base(plotView, data)
        {
            // This runs from the base-class constructor path, so a subclass's _createPointView is
            // called before that subclass's own constructor body has run.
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
            var styleModel = new _DataPointStyleOptionModel(_dataModel._getSeriesStyle());
            // When a style property changes, its new value is read from the style model and
            // written under the same property name to each point view's style. A null property
            // name is ignored, and point views whose style is still null are skipped.
            styleModel.propertyChanged = (a, b) =>
            {
                if (b != null)
                {
                    foreach (var pointView in _pointViews)
                    {
                        var style = pointView.style;
                        if (style != null)
                        {
                            _NativeExtension.setPropertyValue(style, b, _NativeExtension.getPropertyValue(styleModel, b));
                        }
                    }
                }
            };
            return styleModel;
        }

        protected override void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // A clone of the rectangle is stored for the series, while every point view is laid
            // out with the rectangle that was passed in.
            _updateRectangle(rectangle.clone());
            foreach (var pointView in _pointViews)
            {
                pointView._layout(render, rectangle, context);
            }
        }

        protected List<TPointView> _createPointViews(IParallelPointDataModel[] points)
        {
            var r = new List<TPointView>();
            for (var i = 0; i < points.Length; i++)
            {
                var point = points[i];
                var pointView = _createPointView(point);
                if (pointView != null)
                {
                    r.push(pointView);
                }
            }
            return r;
        }

        /// <summary>
        /// The order matters because each step overrides properties set by earlier steps: defaults
        /// first, then color, then configured styles, then selection and hover state.
        /// </summary>
        protected void _applyStyle(IStyle style, IRenderContext context)
        {
            _applyDefaultStyle(style);
            _applyColor(style);
            _applyDataPointStyle(style);
            _applyDataPointStyleContext(style, context);
        }
        /// <summary>
        /// Subclass hooks; both do nothing in this base class.
        /// </summary>
        protected virtual void _applyDefaultStyle(IStyle style)
        {
        }
        protected virtual void _applyColor(IStyle style)
        {
        }
        protected void _applyDataPointStyle(IStyle style)
        {
            // Styles go from broadest to narrowest: the general config style, the plot's data
            // point style, this series' style and finally the internal style. Each one overrides
            // matching properties of the previous ones.
            _OptionUtility._applyStyleOption(style, _getDefinition()._dvConfigOption.style);
            _OptionUtility._applyDataPointStyleOption(style, _getDefinition()._plotConfigOption.style);
            _OptionUtility._applyDataPointStyleOption(style, _dataModel._getSeriesStyle());
            _OptionUtility._applyDataPointStyleOption(style, _internalStyle());
        }
        protected void _applyDataPointStyleContext(IStyle style, IRenderContext context)
        {
            // Selected and unselected styles apply only while something in the plot area is
            // selected; with no selection, neither is used. When set, the API selected style goes
            // last and overrides both configured selected styles.
            if (context.hasSelectionInPlotArea)
            {
                if (this._isSelected())
                {
                    _OptionUtility._applyDataPointStyleOption(style, _getParallelPlotView()._getDefinition()._dvConfigOption.selectedStyle);
                    _OptionUtility._applyDataPointStyleOption(style, _getParallelPlotView()._getDefinition()._plotConfigOption.selectedStyle);
                    if (context.apiSelectedStyle != null)
                    {
                        _OptionUtility._applyDataPointStyleOption(style, context.apiSelectedStyle);
                    }
                }
                else
                {
                    _OptionUtility._applyDataPointStyleOption(style, _getParallelPlotView()._getDefinition()._dvConfigOption.unselectedStyle);
                    _OptionUtility._applyDataPointStyleOption(style, _getParallelPlotView()._getDefinition()._plotConfigOption.unselectedStyle);
                }
            }
            // The hover style is checked apart from selection and applied last, so it overrides
            // any selected or unselected styling.
            if (this._isHover())
            {
                _OptionUtility._applyDataPointStyleOption(style, _getParallelPlotView()._getDefinition()._plotConfigOption.hoverStyle);
            }
        }

        public override ISeriesStyleOption _getSeriesStyle()
        {
            var data = this._dataModel;
            return data._getSeriesStyle();
        }

        public override IDetailValue _getDetailValue()
        {
            var data = this._dataModel;
            return data._getDetailValue();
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
            return ArrayExtension.toArray<IParallelPointView>(ArrayExtension.asArray<IParallelPointView>(_pointViews));
        }

        /// <summary>
        /// Returns true as soon as any point view reports that it is selected; with no point views,
        /// it returns false.
        /// </summary>
        public bool _hasSelectedPointView()
        {
            foreach (var pointView in _pointViews)
            {
                if (pointView._isSelected())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The key of the series' detail value, or null when the series has no detail value.
        /// </summary>
        public DataValueType detail
        {
            get
            {
                var detailValue = _dataModel._getDetailValue();
                if (detailValue != null)
                {
                    return detailValue._key();
                }
                return null;
            }
        }

        /// <summary>
        /// The interface lookup works by name: "IParallelSeriesModel" resolves to this view, and
        /// every other name is passed to the base class.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            if (name == "IParallelSeriesModel")
            {
                return this;
            }
            return base.queryInterface(name);
        }
    }
}
