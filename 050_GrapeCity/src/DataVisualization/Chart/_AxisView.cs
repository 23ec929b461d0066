/*
 * Base view for a chart axis owned by a plot view. It holds the axis option, the scale, a layout
 * rectangle and the label views built from the scale's ticks. Layout formats each tick with a
 * string formatter picked from the option's plugins and the plot definition's plugin collection,
 * then turns the text into a label view through an overridable factory. Drawing calls the
 * overridable _renderAxis, wrapped in a group when a style class name is given. The label list is
 * rebuilt on every layout, so drawing sees the labels of the latest layout.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _AxisView : _BaseView<IPlotView>
    {
        private readonly GrapeCity.DataVisualization.Options.IAxisOption option;
        /// <summary>
        /// Starts as the shared read-only rectangle until a subclass calls _updateRectangle.
        /// </summary>
        private IRectangle _rect_ = Rect.ReadOnlyRect;
        /// <summary>
        /// Replaced with a fresh list on each _layoutContent call rather than cleared.
        /// </summary>
        private List<IParallelAxisLabelView> labelViews = new List<IParallelAxisLabelView>();
        private readonly IAxisScale scale;

        public _AxisView(IPlotView ownerView, GrapeCity.DataVisualization.Options.IAxisOption option, IAxisScale scale) : base(ownerView)
        {
            this.option = option;
            this.scale = scale;
        }

        public IPlotView _plotView()
        {
            return base._ownerView;
        }

        public IRectangle _rectangle()
        {
            return this._rect_;
        }

        protected void _updateRectangle(IRectangle value)
        {
            this._rect_ = value;
        }

        public IAxisScale _scale()
        {
            return this.scale;
        }

        public GrapeCity.DataVisualization.Options.IAxisOption _option()
        {
            return this.option;
        }

        public virtual string _format()
        {
            // Returns null when the option has no format, and subclasses may supply a fallback.
            return this._option().format == null ? null : this._option().format.value;
        }

        protected List<IParallelAxisLabelView> _axisLabelViews()
        {
            return this.labelViews;
        }

        /// <summary>
        /// A null or empty result makes _drawView render without a wrapping group.
        /// </summary>
        protected virtual string _styleClassName()
        {
            return null;
        }

        protected IStyle _defaultLineStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        /// <summary>
        /// All three default styles, for the line and for major and minor ticks, currently come
        /// from the same default line style.
        /// </summary>
        protected IStyle _defaultMajorTickStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        protected IStyle _defaultMinorTickStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }

        protected double _majorTickSize()
        {
            return this._option().majorTickSize;
        }

        protected double _minorTickSize()
        {
            return this._option().minorTickSize;
        }

        public void _layout(IRender render, IRectangle rectangle, IRenderContext context)
        {
            this._layoutContent(render, rectangle, context);
        }

        protected virtual void _layoutContent(IRender render, IRectangle rectangle, IRenderContext context)
        {
            var labelView = default(IParallelAxisLabelView);

            // The formatter depends on the option's plugins and on the owning plot's definition,
            // so the plot view must already have its definition.
            var stringFormatBuilder = _BuildInStringFormatBuilderCollection._defaultBuildInstringFormatBuilders()._stringFormating(this._option().plugins, this._plotView()._getDefinition()._pluginCollection);

            string formatValue = this._format();

            var option = this._option();
            render.beginTransform();
            // The default style is applied first so that any majorTickStyle on the option
            // overrides it within this transform.
            _StyleUtility._applyStyle(render, this._defaultMajorTickStyle());
            _OptionUtility._applyLineStyleOption(render, option.majorTickStyle);

            var scale = this._scale();
            this.labelViews = new List<IParallelAxisLabelView>();

            foreach (var tick in scale.ticks())
            {
                string text = stringFormatBuilder.format(formatValue, tick, null);

                // Subclasses can return null from the factory to skip a tick, and nothing is added
                // for that tick.
                labelView = _createAxisLabelView(text, tick);

                if (labelView != null)
                {
                    this._axisLabelViews().push(labelView);
                }
            }

            // Pairs with beginTransform above, so the style changes stay inside this layout.
            render.restoreTransform();
        }

        protected override void _drawView(IRender render, IRenderContext context)
        {
            render.beginTransform();
            var styleClassName = this._styleClassName();
            if (styleClassName != null && styleClassName.Length > 0)
            {
                // The axis is drawn inside a group named by the style class, and the same context
                // is passed to the callback.
                render.drawGroup(this._styleClassName(), null, null, groupRender => this._renderAxis(groupRender, context));
            }
            else
            {
                this._renderAxis(render, context);
            }

            render.restoreTransform();
        }

        /// <summary>
        /// Draws nothing by default, so subclasses supply the actual axis drawing.
        /// </summary>
        protected virtual void _renderAxis(IRender render, IRenderContext context)
        {
        }

        protected virtual IParallelAxisLabelView _createAxisLabelView(string title, double tick)
        {
            return new _ParallelAxisLabelView(this, title, tick);
        }
    }
}
