using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// Represents a node in Sankey chart.
    /// </summary>
    public abstract class _SankeyNodeView : _BaseView<ISankeyPlotView>, ISankeyNodeView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, ISupportConditionalFormattingRuleView, ISankeyNodeModel, IViewModel, IModel, IShowTooltipModel, IQueryShowTooltipModel, IShapeModel
    {
        #region Fields

        private bool _selected = false;
        private bool _hovered = false;
        private List<IPoint> _adornerLocations;
        private _DataPointStyleOptionModel _styleOptionModel;
        private readonly IColor _color;

        #endregion Fields

        #region events
        /// <summary>
        /// When the shape changes, call this function to reset the cached adorner locations.
        /// </summary>
        protected void _afterShapeChanged()
        {
            // The adorner locations are cached and made again on the next request from the new
            // shape. Subclasses must call this whenever their geometry changes, or stale adorner
            // points are returned.
            _adornerLocations = null;
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor of _SankeyNodeView class
        /// </summary>
        /// <param name="ownerView"></param>
        /// <param name="value"></param>
        /// <param name="nodeStyleBuilder"></param>
        public _SankeyNodeView(ISankeyPlotView ownerView, DataValueType value, ISankeyNodeStyleBuilder nodeStyleBuilder = null) : base(ownerView)
        {
            this._value = value;
            // A default builder is made when none is supplied. The constructor then reads its
            // colour builder at once, so _nodeStyleBuilder must be set before _color is built.
            this._nodeStyleBuilder = nodeStyleBuilder ?? new _SankeyNodeStyleBuilder(null);
            this._textOption = this._toNodeTextOption(this._getSankeyPlotView()._getSankeyPlotDefinition());
            this._tooltipOption = this._toNodeTooltipOption(this._getSankeyPlotView()._getSankeyPlotDefinition());
            // The colour builder receives this partly built node. _value, _textOption and
            // _tooltipOption are assigned before this line, so reading them there is fine; the
            // style model has not been made yet.
            this._color = this._nodeStyleBuilder._nodeColorBuilder._buildNodeColor(this);
        }

        #endregion
        #region Properties

        /// <summary>
        /// Get the value of node.
        /// </summary>
        public DataValueType value => this._value;

        /// <summary>
        /// The configuration that sets the node text.
        /// </summary>
        public IPlotConfigTextOption text => this._textOption;

        /// <summary>
        /// The configuration that sets the node tooltip.
        /// </summary>
        public IPlotConfigTooltipOption tooltip => this._tooltipOption;

        /// <summary>
        /// Represents the configuration of the style of node.
        /// </summary>
        public IDataPointStyleOption style => this._getStyleOption();

        /// <summary>
        /// Represents whether the mouse is on the view.
        /// </summary>
        public bool hover
        {
            get => this._isHover();
            set => this._updateHover(value);
        }

        /// <summary>
        /// Represents whether the view is selected.
        /// </summary>
        public bool selected
        {
            get => this._isSelected();
            set => this._updateSelected(value);
        }

        /// <summary>
        /// Defines the type of node.
        /// </summary>
        public ElementType type => ElementType.Node;

        /// <summary>
        /// Represents the owner plot view.
        /// </summary>
        public IViewModel parent => this._getSankeyPlotView();

        /// <summary>
        /// Get the value of node.
        /// </summary>
        public DataValueType _value { get; private set; }

        /// <summary>
        /// DataPoint style builder of node.
        /// </summary>
        public ISankeyNodeStyleBuilder _nodeStyleBuilder { get; private set; }

        /// <summary>
        /// The configuration that sets the node text.
        /// </summary>
        public IPlotConfigTextOption _textOption { get; private set; }

        /// <summary>
        /// The configuration that sets the node tooltip.
        /// </summary>
        public IPlotConfigTooltipOption _tooltipOption { get; private set; }

        /// <summary>
        /// Define a color of node.
        /// </summary>
        public IColor _paletteColor => this._color;
        #endregion

        #region Functions


        /// <summary>
        /// This api is use to get _SankeyPlotView.
        /// </summary>
        public ISankeyPlotView _getSankeyPlotView()
        {
            return this._ownerView;
        }

        /// <summary>
        /// This api is use to get _ISankeyNodeModel.
        /// </summary>
        public ISankeyNodeModel _toSankeyNodeModel()
        {
            return this;
        }

        /// <summary>
        /// This api is use to get style option.
        /// </summary>
        public IDataPointStyleOption _internalStyle()
        {
            // A style model that exists but was never changed is reported as null. Callers can
            // then tell the default configuration apart from a real override, while reading the
            // style property still creates the model.
            if (this._styleOptionModel?._isChanged() == true)
            {
                return this._styleOptionModel;
            }

            return null;
        }

        /// <summary>
        /// Returns hover state.
        /// </summary>
        public bool _isHover()
        {
            return this._hovered;
        }

        /// <summary>
        /// Update hover state.
        /// </summary>
        public void _updateHover(bool value)
        {
            // Setting the same value again returns early and does nothing.
            if (this._hovered == value)
            {
                return;
            }
            this._hovered = value;
        }

        /// <summary>
        /// Getter of adornerLocations.
        /// </summary>
        public List<IPoint> _getAdornerLocations()
        {
            // Locations are built on first request and reused until _afterShapeChanged clears
            // them.
            if (this._adornerLocations == null)
            {
                this._adornerLocations = this._createAdornerLocations();
            }
            return this._adornerLocations;
        }

        /// <summary>
        /// Returns wehther the view is selected.
        /// </summary>
        public bool _isSelected()
        {
            return this._selected;
        }

        /// <summary>
        /// Update the selected state.
        /// </summary>
        public void _updateSelected(bool value)
        {
            // Setting the same value again returns early and does nothing.
            if (this._selected == value)
            {
                return;
            }
            this._selected = value;
        }

        /// <summary>
        /// This api is use to apply conditional formatting rule.
        /// </summary>
        public void _applyConditionFormattingRule(IConditionalFormattingRule rule)
        {
            // The rule evaluates against this node as its model. Any changes it makes go to this
            // node's own cloned options or its style model.
            rule._evaluate(this);
        }

        /// <summary>
        /// Called after the conditional formatting rules are applied.
        /// </summary>
        public void _afterApplyConditionFormattingRules()
        {

        }

        /// <summary>
        /// Checks whether the view contains the specified point.
        /// </summary>
        /// <param name="point">Specified point.</param>
        /// <returns>Always true.</returns>
        public bool contains(IPoint point)
        {
            // Hit testing is always true at this level, so any point counts as inside. Callers
            // must have already chosen this node by location before asking.
            return true;
        }

        /// <summary>
        /// Returns the tooltip content of the node.
        /// </summary>
        public ITooltipContent _tooltipContent()
        {
            string str = this._createTooltipHtmlContent(this._tooltipOption);
            // Null or empty HTML means the node has no tooltip. Returning null here also makes
            // queryRelatedTooltipViewModel return null, so the node is not offered as a tooltip
            // target.
            if (str == null || str.Length <= 0)
            {
                return null;
            }

            IStyle style = this._getPopupTextStyle(this._getSankeyPlotView()._getSankeyPlotDefinition(), this._tooltipOption);
            return new _TextTooltipContent(str, style);
        }

        /// <summary>
        /// Query the view which display tooltip.
        /// </summary>
        /// <param name="x">The x-coordinate of mouse.</param>
        /// <param name="y">The y-coordinate of mouse.</param>
        /// <returns>The view which display tooltip.</returns>
        public IShowTooltipModel queryRelatedTooltipViewModel(double x, double y)
        {
            // The content is built first. Because contains always returns true, whether this node
            // shows a tooltip depends only on whether it has tooltip content, not on the x and y
            // passed in.
            if (this._tooltipContent() != null)
            {
                if (this.contains(new Point(x, y)))
                {
                    return this;
                }
            }
            return null;
        }

        /// <summary>
        /// This api is use to get interface of the view.
        /// </summary>
        public override IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ISankeyNodeView":
                case "ISankeyNodeModel":
                case "IQueryInterface":
                case "IShapeModel":
                case "IShowTooltipModel":
                case "IQueryShowTooltipModel":
                    // These names resolve to this node itself. Any other name is passed to the
                    // base view.
                    return this;
                default:
                    return base.queryInterface(name);
            }
        }

        /// <summary>
        /// Returns a collection of shape.
        /// </summary>
        public List<IShape> shapes => new List<IShape> { this._shape() };


        /// <summary>
        /// This api is use to create _dataPointStyleOptionModel.
        /// </summary>
        private _DataPointStyleOptionModel _getStyleOption()
        {
            // The style model is created lazily and then kept. Edits made through the style
            // property persist on this node, and _internalStyle can detect them through
            // _isChanged.
            if (this._styleOptionModel == null)
            {
                this._styleOptionModel = this._createStyleOption();
            }
            return this._styleOptionModel;
        }

        /// <summary>
        /// This api is use to create _dataPointStyleOptionModel.
        /// </summary>
        private _DataPointStyleOptionModel _createStyleOption()
        {
            // A missing node section in the plot config still gives a style model, built from a
            // null style, so style never returns null.
            var node = this._getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().node;
            if (node == null)
            {
                return new _DataPointStyleOptionModel(null);
            }
            return new _DataPointStyleOptionModel(node.style);
        }

        /// <summary>
        /// create text option
        /// </summary>
        private IPlotConfigTextOption _toNodeTextOption(ISankeyPlotDefinition plotDefinition)
        {
            // The definition's text option is cloned, so each node can be changed, for example by
            // conditional formatting, without touching the shared definition or other nodes. A
            // null option stays null.
            var ret = plotDefinition._getNodeTextOption();
            if (ret == null)
            {
                return null;
            }
            return _PlotConfigTextOptionCloneMarker._plotConfigTextOptionCloneMarker._cloneOf(ret) as IPlotConfigTextOption;
        }

        /// <summary>
        /// create tooltip text option
        /// </summary>
        private IPlotConfigTooltipOption _toNodeTooltipOption(ISankeyPlotDefinition plotDefinition)
        {
            // The tooltip option is cloned per node for the same reason. A null option stays null
            // and is passed on to _createTooltipHtmlContent as it is.
            var ret = plotDefinition._getNodeTooltipOption();
            if (ret == null)
            {
                return null;
            }
            return _PlotConfigTooltipOptionCloneMarker._plotConfigTooltipOptionCloneMarker._cloneOf(ret);
        }

        /// <summary>
        /// This api is use to calculate IStyle.
        /// </summary>
        protected IStyle _calculateStyle(ISankeyNodeStyleBuilder nodeStyleBuilder, ISankeyNodeView nodeView, IRenderContext context)
        {
            // Styles are layered onto one fresh style in a fixed order: base node style, then
            // selected or unselected, then hover. A later layer overrides an earlier one, so hover
            // wins over selection and selection wins over the base style. Swapping the apply calls
            // changes which state shows.
            var nodeStyle = nodeStyleBuilder._buildNodeStyle(nodeView);
            IStyle nodeSelectedStyle = null;
            IStyle nodeUnselectedStyle = null;
            IStyle nodeHoverStyle = null;
            // Selected and unselected styles are built only when something in the plot area is
            // selected. With no selection anywhere, the node keeps its base style and is not
            // dimmed as unselected.
            if (context.hasSelectionInPlotArea)
            {
                // The node counts as selected when either its own flag or the render context says
                // so, so a context-level selection highlights it even if _selected is false.
                if (this._isSelected() || context.selected)
                {
                    nodeSelectedStyle = nodeStyleBuilder._buildNodeSelectedStyle(this);
                }
                else
                {
                    nodeUnselectedStyle = nodeStyleBuilder._buildNodeUnselectedStyle(this);
                }
            }
            if (this._isHover())
            {
                nodeHoverStyle = nodeStyleBuilder._buildNodeHoverStyle(nodeView);
            }
            // The null selected, unselected or hover styles are passed to _applyAllStyle as they
            // are. Only the states that were built above take part in the layering.
            var nodeFillStyle = _StyleUtility._buildStyle();
            _StyleUtility._applyAllStyle(nodeFillStyle, nodeStyle);
            _StyleUtility._applyAllStyle(nodeFillStyle, nodeSelectedStyle);
            _StyleUtility._applyAllStyle(nodeFillStyle, nodeUnselectedStyle);
            _StyleUtility._applyAllStyle(nodeFillStyle, nodeHoverStyle);
            return nodeFillStyle;
        }

        /// <summary>
        /// Get IStyle by using popup option.
        /// </summary>
        /// <param name="plotDefinition">plot design.</param>
        /// <param name="tooltipOption">PlotConfigTooltipOption.</param>
        /// <returns></returns>
        private IStyle _getPopupTextStyle(ISankeyPlotDefinition plotDefinition, IPlotConfigTooltipOption tooltipOption)
        {
            // The default text style is cloned, so the layering below never changes the shared
            // default. Settings run from general to specific: the whole chart's style and text
            // style, then the tooltip's fill and line, then the plot's text style, then the
            // tooltip's text style. The tooltip's own text style is applied last and takes
            // priority.
            IStyle style = _StyleCloneMaker._styleCloneMaker._cloneOf(_ViewUtility._defaultTextStyle());
            var dvConfigOption = plotDefinition._dvConfigOption;
            _OptionUtility._applyFillOption(style, dvConfigOption.style.backgroundColor);
            _OptionUtility._applyLineStyleFromStyleOption(style, dvConfigOption.style);
            _OptionUtility._applyTextStyleOption(style, dvConfigOption.textStyle);
            // tooltipOption is dereferenced here without a null check. _tooltipContent reaches
            // this line only after the subclass has returned non-empty HTML for the same option.
            _OptionUtility._applyFillOption(style, tooltipOption.style.backgroundColor);
            _OptionUtility._applyLineStyleFromStyleOption(style, tooltipOption.style);
            _OptionUtility._applyTextStyleOption(style, plotDefinition._plotConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(style, tooltipOption.textStyle);
            return style;
        }

        /// <summary>
        /// Use to get html from text has '\n'
        /// </summary>
        /// <param name="str">tooltip content</param>
        protected string _toHtml(string str)
        {
            _ContentHtmlBuilder builder;
            // Null, empty or whitespace-only text gives an empty string, not null. _tooltipContent
            // treats both as having no tooltip. Otherwise each line split on "\n" becomes one HTML
            // line; for example, "a\nb" yields two lines.
            if (str != null && str.trim().Length > 0)
            {
                var temp = str.split("\n");
                builder = new _ContentHtmlBuilder();
                foreach(var item in temp)
                {
                    builder._startLine();
                    // Each line is parsed into segments that are appended one after another inside
                    // that line.
                    var obj = StringObject._parse(item);
                    foreach(var getobj in obj)
                    {
                        builder._append(getobj);
                    }
                    builder._endLine();
                }
                return builder._html();
            }
            return "";
        }

        /// <summary>
        /// Returns shape of the view.
        /// </summary>
        protected abstract IShape _shape();

        /// <summary>
        /// Returns weight of the view.
        /// </summary>
        public abstract double _weight();

        /// <summary>
        /// Returns the index.
        /// </summary>
        public abstract int _getIndex();

        /// <summary>
        /// Create an array of adorner locations
        /// </summary>
        protected abstract List<IPoint> _createAdornerLocations();

        /// <summary>
        /// Create tooltip html content.
        /// </summary>
        /// <param name="tooltipOption">PlotConfigTooltipOption</param>
        /// <returns>Generated tooltip content.</returns>
        protected abstract string _createTooltipHtmlContent(IPlotConfigTooltipOption tooltipOption);

        #endregion
    }
}
