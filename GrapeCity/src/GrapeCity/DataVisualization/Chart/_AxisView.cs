/*
 * An abstract axis view that holds an axis option and scale for its owner plot view, turns each
 * scale tick into a label view during layout, and draws itself. _layout delegates to the
 * overridable _layoutContent, which builds a string formatter from the option's plugins and the
 * definition's plugin collection. It then formats every tick with _format() and keeps the labels
 * that _createAxisLabelView returns. _drawView hands drawing to _renderAxis, wrapped in a group
 * when _styleClassName gives a non-empty name. The label list is replaced on each layout pass, so
 * subclasses reading _axisLabelViews see the current ticks.
 */
using System.Collections.Generic;
using ts=GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using SubChartCells=System.Collections.Generic.IEnumerable<System.Collections.Generic.IEnumerable<GrapeCity.DataVisualization.Chart.IPlotView>>;
namespace GrapeCity.DataVisualization.Chart
{
    public abstract partial class _AxisView : _BaseView<IPlotView>
    {
        private readonly IAxisOption _uOption;
        private IRectangle _uRectangle;
        /// <summary>
        /// Holds only the non-null labels from the last layout pass, in the order the scale
        /// produced its ticks.
        /// </summary>
        private List<IParallelAxisLabelView> _uAxisLabelViews;
        private readonly IAxisScale _uScale;
        public _AxisView(IPlotView ownerView,GrapeCity.DataVisualization.Options.IAxisOption option,IAxisScale scale):
        base((IPlotView)ownerView)
        {
            // Starts as Rect.ReadOnlyRect and changes only when a subclass calls _updateRectangle.
            this._uRectangle=Rect.ReadOnlyRect;
            this._uAxisLabelViews=new List<IParallelAxisLabelView>();
            this._uOption=(GrapeCity.DataVisualization.Options.IAxisOption)option;
            this._uScale=(IAxisScale)scale;
        }
        public IPlotView _plotView()
        {
            return this._ownerView;
        }
        public IRectangle _rectangle()
        {
            return this._uRectangle;
        }
        protected void _updateRectangle(IRectangle value)
        {
            this._uRectangle=value;
        }
        public IAxisScale _scale()
        {
            return this._uScale;
        }
        public GrapeCity.DataVisualization.Options.IAxisOption _option()
        {
            return this._uOption;
        }
        public virtual string _format()
        {
            // A missing format option yields null, which _layoutContent passes straight to the
            // formatter as the format string.
            if (this._option().format==null) {
                return null;
            }
            return this._option().format.value;
        }
        protected List<IParallelAxisLabelView> _axisLabelViews()
        {
            return this._uAxisLabelViews;
        }
        protected virtual string _styleClassName()
        {
            return null;
        }
        protected IStyle _defaultLineStyle()
        {
            return _ViewUtility._defaultLineStyle();
        }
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
        /// <summary>
        /// Public entry point for layout; subclasses change behaviour by overriding _layoutContent,
        /// not this method.
        /// </summary>
        public void _layout(IRender render,IRectangle rectangle,IRenderContext context)
        {
            this._layoutContent(render,rectangle,context);
        }
        protected virtual void _layoutContent(IRender render,IRectangle rectangle,IRenderContext context)
        {
            // The formatter is rebuilt on every layout, so plugin changes on the option or the
            // definition take effect on the next pass.
            var format=_BuildInStringFormatBuilderCollection.
            _defaultBuildInstringFormatBuilders()._stringFormating(
                    this._option().plugins,
                    this._plotView()._getDefinition()._pluginCollection);
            var stringFormat=_format();
            var option2=this._option();
            // The default major-tick style is applied first and the option's majorTickStyle
            // second, so option settings can override the defaults; both sit between
            // beginTransform and restoreTransform.
            render.beginTransform();
            _StyleUtility._applyStyle(render,this._defaultMajorTickStyle());
            _OptionUtility._applyLineStyleOption(render,option2.majorTickStyle);
            var scale=this._scale();
            // Assigning a new list, rather than appending to the old one, keeps repeated layouts
            // from piling up duplicate labels.
            this._uAxisLabelViews=new List<IParallelAxisLabelView>();
            foreach(var tick in scale.ticks())
            {
                var text=format.format(stringFormat,tick,null);
                var axisLabel=this._createAxisLabelView(text,tick);
                // An override of _createAxisLabelView can return null to drop a tick, for example
                // to hide it.
                if (axisLabel!=null)
                {
                    ts.ArrayExtension.push(this._axisLabelViews(),axisLabel);
                }
            }
            render.restoreTransform();
        }
    }
    abstract partial class _AxisView
    {
        protected override void _drawView(IRender render,IRenderContext context)
        {
            render.beginTransform();
            // Both null and an empty string send drawing down the ungrouped path.
            var styleClass=this._styleClassName();
            switch(styleClass)
            {
                // no style class: render axis directly.
                case null:
                case "":
                this._renderAxis(render,context);
                break;
                // render axis within a group.
                default:
                render.drawGroup(this._styleClassName(),null,null,groupRender=>this._renderAxis(groupRender,context));
                break;
            }
            render.restoreTransform();
        }
        /// <summary>
        /// Draws nothing by default; subclasses supply the actual axis drawing.
        /// </summary>
        protected virtual void _renderAxis(IRender render,IRenderContext context)
        {
        }
        /// <summary>
        /// By default every tick gets a _ParallelAxisLabelView bound to this axis, carrying the
        /// formatted text and the raw tick value.
        /// </summary>
        protected virtual IParallelAxisLabelView _createAxisLabelView(string title,double tick)
        {
            return new _ParallelAxisLabelView(this,title,tick);
        }
    }
}
