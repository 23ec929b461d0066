/*
 * Holds the core state of a series view: its data model, its point views, the hover and
 * legend-filter flags, its layout rectangle and a lazily built id. Selection is not stored here;
 * it is read from and written to the point views. The id is the plot view's id followed by
 * subclass-supplied identity content, built once and then reused unless `cloneId` sets it first.
 * Layout content, shapes and the condition-formatting end hook are empty defaults for subclasses
 * to fill.
 */
namespace GrapeCity.DataVisualization.Chart
{
    using GrapeCity.DataVisualization.TypeScript;
    using System.Collections.Generic;

    public abstract partial class _BaseSeriesView<TOwnerView, TPointView, TSeriesDataModel> : _BaseView<TOwnerView>, ISeriesView
        where TOwnerView : IView
        where TPointView : IPointView
        where TSeriesDataModel : ISeriesDataModel
    {
        private string _id_ = null;
        /// <summary>
        /// Once a non-null id is copied here, `_id` returns it instead of building one from the
        /// plot view.
        /// </summary>
        public void cloneId(ISeriesView source)
        {
            this._id_ = source._id();
        }

        private bool _hover = false;

        /// <summary>
        /// Starts as `Rect.ReadOnlyRect` until a subclass calls `_updateRectangle`.
        /// </summary>
        private IRectangle _rectangle_ = Rect.ReadOnlyRect;

        protected readonly TSeriesDataModel _dataModel;
        public bool _legendFiltered { get; set; }

        protected readonly List<TPointView> _pointViews = new List<TPointView>();
        public List<IPointView> _getPointViews() => _pointViews.asArray<IPointView>();

        public _BaseSeriesView(TOwnerView ownerView, TSeriesDataModel data) : base(ownerView)
        {
            this._dataModel = data;
            this._legendFiltered = false;
        }

        public abstract IPlotView _getPlotView();

        public bool _isFiltered()
        {

            // The series counts as filtered when its data model is filtered; otherwise the legend
            // flag decides.
            return !_dataModel._filtered ? _legendFiltered : true;
        }

        public bool _isHover()
        {
            return this._hover;
        }
        public void _updateHover(bool value)
        {
            if (this._hover != value)
            {
                this._hover = value;
            }
        }

        public bool _isSelected()
        {
            // True as soon as any point view is selected; a series with no point views reports
            // false.
            foreach (var view in _pointViews)
            {
                if (view._isSelected())
                {
                    return true;
                }
            }

            return false;
        }
        public void _updateSelected(bool value)
        {
            foreach (var view in _pointViews)
            {
                view._updateSelected(value);
            }
        }

        public IRectangle _rectangle()
        {
            return this._rectangle_;
        }

        protected IPlotDefinition _getDefinition()
        {
            return _getPlotView()._getDefinition();
        }

        protected void _updateRectangle(IRectangle value)
        {
            this._rectangle_ = value;
        }

        public string _id()
        {
            if (this._id_ == null)
            {
                // Built by string concatenation, plot id then identity content, and cached, so
                // later changes to either part are not reflected.
                this._id_ = _getPlotView()._id() + _createIdentityContent();
            }

            return this._id_;
        }
        protected abstract string _createIdentityContent();

        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._layoutContent(render, rectangle, context);
        }
        protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
        }

        public virtual List<IShape> _shapes()
        {
            return new List<IShape>();
        }

        /// <summary>
        /// Precedence: the series' own style when changed and carrying a background color, then the
        /// plot config style's background color, otherwise null.
        /// </summary>
        public virtual DataVisualization.Options.IColorOption _getStyleBackgroundColor()
        {
            var style = _internalStyle();
            if (style != null && style.backgroundColor != null)
            {
                return style.backgroundColor;
            }

            DataVisualization.Options.IDataPointStyleOption options = this._getDefinition()._plotConfigOption.style;
            if (options != null && options.backgroundColor != null)
            {
                return options.backgroundColor;
            }

            {
                return null;
            }
        }

        #region condition

        public void _applyConditionFormattingRule(IConditionalFormattingRule rule)
        {
            // The rule evaluates itself against this series, receiving the view as its target.
            rule._evaluate(this);
        }

        public void _afterApplyConditionFormattingRules()
        {
        }

        #endregion
    }
}
