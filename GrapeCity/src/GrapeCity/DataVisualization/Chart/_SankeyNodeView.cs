/*
 * Abstract base for one node of a Sankey plot. It holds the node's value, its own text and tooltip
 * options taken from the plot definition, a palette color fixed at construction, and hover and
 * selected flags. Subclasses supply the weight, index, shape, adorner points and tooltip HTML.
 * This class caches adorner points and the style option, layers the node's render style from the
 * style builder, and turns the subclass's tooltip text into styled tooltip content. Call
 * _afterShapeChanged whenever the shape moves, so that cached adorner points are rebuilt.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    /// <exclude/>
    public abstract class _SankeyNodeView : _BaseView<ISankeyPlotView>, ISankeyNodeView, IView, IQueryInterface, IHoverView, IAdornerSelectingView, ISelectingView, ISupportConditionalFormattingRuleView, ISankeyNodeModel, IViewModel, IModel, IShowTooltipModel, IQueryShowTooltipModel, IShapeModel
    {
        /// <summary>
        /// Cache for _getAdornerLocations; null means the points must be recomputed from the
        /// subclass.
        /// </summary>
        private List<IPoint> _adornerLocations;
        /// <summary>
        /// Set only in the constructor, so a node keeps one palette color for its lifetime.
        /// </summary>
        private readonly IColor _nodePaletteColor;
        private bool _selectedState;
        private bool _hoverState;
        /// <summary>
        /// Created on first read of the style property; _internalStyle exposes it only after it
        /// reports a change.
        /// </summary>
        private _DataPointStyleOptionModel _internalStyleOption;
        private Options.DataValueType _nodeValue;
        private ISankeyNodeStyleBuilder _styleBuilder;
        private Options.IPlotConfigTextOption _nodeTextOption;
        private Options.IPlotConfigTooltipOption _nodeTooltipOption;

        /// <exclude/>
        public abstract double _weight();

        /// <exclude/>
        public abstract int _getIndex();

        /// <exclude/>
        protected abstract IShape _shape();

        /// <exclude/>
        protected abstract List<IPoint> _createAdornerLocations();

        /// <exclude/>
        protected abstract string _createTooltipHtmlContent(Options.IPlotConfigTooltipOption tooltipOption);

        /// <exclude/>
        public _SankeyNodeView(
            ISankeyPlotView ownerView,
            Options.DataValueType value,
            ISankeyNodeStyleBuilder nodeStyleBuilder = null
            )
            : base(ownerView)
        {
            // The value is assigned before the color builder runs, so _buildNodeColor can already
            // read it through this.
            _value = value;

            _nodeStyleBuilder = nodeStyleBuilder ?? new _SankeyNodeStyleBuilder();

            // Each node stores the result of _cloneOf on the plot definition's node text option.
            // It stays null when the definition has none.
            _textOption = _buildNodeTextOption(_getSankeyPlotView()._getSankeyPlotDefinition());
            // Same pattern for the tooltip option; a null here is later passed straight to
            // _createTooltipHtmlContent and _buildTooltipStyle.
            _tooltipOption = _buildNodeTooltipOption(_getSankeyPlotView()._getSankeyPlotDefinition());

            // This runs inside the base constructor, so the derived class's constructor body has
            // not run yet when the builder inspects this node.
            _nodePaletteColor = _nodeStyleBuilder._nodeColorBuilder._buildNodeColor(this);
        }

        /// <exclude/>
        protected void _afterShapeChanged()
        {
            // Only the adorner cache is dropped; the palette color, options and style option are
            // kept.
            _adornerLocations = null;
        }

        #region ISankeyNodeView

        /// <exclude/>
        public Options.DataValueType value
        {
            get
            {
                return _value;
            }
        }

        /// <exclude/>
        public Options.IPlotConfigTextOption text
        {
            get
            {
                return _textOption;
            }
        }

        /// <exclude/>
        public Options.IPlotConfigTooltipOption tooltip
        {
            get
            {
                return _tooltipOption;
            }
        }

        /// <exclude/>
        public Options.IDataPointStyleOption style
        {
            get
            {
                // Built lazily from the plot's node style config; later reads return the same
                // instance, so edits to it persist on this node.
                if (_internalStyleOption == null)
                {
                    _internalStyleOption = _buildInternalStyleOption();
                }

                return _internalStyleOption;
            }
        }

        /// <exclude/>
        public bool hover
        {
            get
            {
                return _isHover();
            }
            set
            {
                _updateHover(value);
            }
        }

        /// <exclude/>
        public bool selected
        {
            get
            {
                return _isSelected();
            }
            set
            {
                _updateSelected(value);
            }
        }

        /// <exclude/>
        public Options.ElementType ElementKind
        {
            get
            {
                return Options.ElementType.Node;
            }
        }

        /// <exclude/>
        public IViewModel parent
        {
            get
            {
                return _getSankeyPlotView();
            }
        }

        #endregion

        #region ISankeyNodeModel

        /// <exclude/>
        public Options.DataValueType _value
        {
            get
            {
                return _nodeValue;
            }
            private set
            {
                _nodeValue = value;
            }
        }

        /// <exclude/>
        public ISankeyNodeStyleBuilder _nodeStyleBuilder
        {
            get
            {
                return _styleBuilder;
            }
            private set
            {
                _styleBuilder = value;
            }
        }

        /// <exclude/>
        public Options.IPlotConfigTextOption _textOption
        {
            get
            {
                return _nodeTextOption;
            }
            private set
            {
                _nodeTextOption = value;
            }
        }

        /// <exclude/>
        public Options.IPlotConfigTooltipOption _tooltipOption
        {
            get
            {
                return _nodeTooltipOption;
            }
            private set
            {
                _nodeTooltipOption = value;
            }
        }

        /// <exclude/>
        public IColor _paletteColor
        {
            get
            {
                return _nodePaletteColor;
            }
        }

        /// <exclude/>
        public ISankeyPlotView _getSankeyPlotView()
        {
            return _ownerView;
        }

        /// <exclude/>
        public ISankeyNodeModel _toSankeyNodeModel()
        {
            return this;
        }

        /// <exclude/>
        public Options.IDataPointStyleOption _internalStyle()
        {
            // Returns the style option only if it exists and reports a change. Before the style
            // getter is first read, or while nothing has changed, the result is null.
            if (_internalStyleOption?._isChanged() ?? false)
            {
                return _internalStyleOption;
            }

            return null;
        }

        /// <exclude/>
        public bool _isHover()
        {
            return _hoverState;
        }

        /// <exclude/>
        public void _updateHover(bool value)
        {
            // Setting the same value is a no-op; nothing else is notified either way, so callers
            // must trigger any redraw themselves.
            if (_hoverState == value)
            {
                return;
            }

            _hoverState = value;
        }

        /// <exclude/>
        public List<IPoint> _getAdornerLocations()
        {
            // The points are built once by the subclass and then reused until _afterShapeChanged
            // clears them.
            if (_adornerLocations != null)
            {
                return _adornerLocations;
            }

            _adornerLocations = _createAdornerLocations();

            return _adornerLocations;
        }

        /// <exclude/>
        public bool _isSelected()
        {
            return _selectedState;
        }

        /// <exclude/>
        public void _updateSelected(bool value)
        {
            if (_selectedState == value)
            {
                return;
            }

            _selectedState = value;
        }

        #endregion

        #region ISupportConditionalFormattingRuleView

        /// <exclude/>
        public void _applyConditionFormattingRule(IConditionalFormattingRule rule)
        {
            // The rule evaluates against this node; _afterApplyConditionFormattingRules does
            // nothing afterwards.
            rule._evaluate(this);
        }

        /// <exclude/>
        public void _afterApplyConditionFormattingRules()
        {
        }

        #endregion

        #region ChartElement

        //node暂不支持hittest
        /// <exclude/>
        public bool contains(IPoint point)
        {
            // Always true, so any point counts as inside, and tooltip lookup depends only on
            // whether content exists.
            return true;
        }

        #endregion

        #region IShowTooltipModel

        /// <exclude/>
        public ITooltipContent _tooltipContent()
        {
            // The subclass turns the node's tooltip option into HTML, usually through _toHtml.
            var content = _createTooltipHtmlContent(_tooltipOption);

            // A null or empty string means the node shows no tooltip, and the style is never
            // built.
            if (content == null || content.Length <= 0)
            {
                return null;
            }

            var tooltipStyle = _buildTooltipStyle(_getSankeyPlotView()._getSankeyPlotDefinition(), _tooltipOption);

            return new _TextTooltipContent(content, tooltipStyle);
        }

        /// <exclude/>
        public IShowTooltipModel queryRelatedTooltipViewModel(double x, double y)
        {
            // Because contains is always true, this returns the node whenever it has non-empty
            // tooltip content, for any x and y.
            if (_tooltipContent() != null && contains(new Point(x, y)))
            {
                return this;
            }

            return null;
        }

        #endregion

        #region IQueryInterface

        /// <exclude/>
        public override IQueryInterface queryInterface(string name)
        {
            // Each of these six names resolves to this node; any other name falls through to the
            // base view's lookup.
            return
                name == "IQueryInterface" ? this :
                name == "ISankeyNodeModel" ? this :
                name == "ISankeyNodeView" ? this :
                name == "IShowTooltipModel" ? this :
                name == "IQueryShowTooltipModel" ? this :
                name == "IShapeModel" ? this :
                base.queryInterface(name);
        }

        #endregion

        #region IShapeModel

        /// <exclude/>
        public List<IShape> shapes
        {
            get
            {
                // A new single-item list is built on every read, holding whatever shape the
                // subclass returns at that moment.
                return new List<IShape>() { _shape() };
            }
        }

        #endregion

        /// <exclude/>
        private _DataPointStyleOptionModel _buildInternalStyleOption()
        {
            // The plot config's node entry supplies the starting style; without it an empty style
            // option model is used.
            var dataPointStyle = _getSankeyPlotView()._getSankeyPlotDefinition()._getSankeyPlotConfigOption().node;

            if (dataPointStyle != null)
            {
                return new _DataPointStyleOptionModel(dataPointStyle.style);
            }

            return new _DataPointStyleOptionModel();
        }

        /// <exclude/>
        private Options.IPlotConfigTextOption _buildNodeTextOption(
            ISankeyPlotDefinition plotDefinition
            )
        {
            var nodeTextStyle = plotDefinition._getNodeTextOption();

            if (nodeTextStyle != null)
            {
                // The clone is cast to the text option interface, so an object of another type
                // would yield null.
                return _PlotConfigTextOptionCloneMarker._plotConfigTextOptionCloneMarker._cloneOf(
                        nodeTextStyle
                        ) as Options.IPlotConfigTextOption;
            }
            else
            {
                return null;
            }
        }

        /// <exclude/>
        private Options.IPlotConfigTooltipOption _buildNodeTooltipOption(
            ISankeyPlotDefinition plotDefinition
            )
        {
            var nodeTooltipStyle = plotDefinition._getNodeTooltipOption();

            if (nodeTooltipStyle != null)
            {
                return _PlotConfigTooltipOptionCloneMarker._plotConfigTooltipOptionCloneMarker._cloneOf(
                        nodeTooltipStyle
                        );
            }
            else
            {
                return null;
            }
        }

        /// <exclude/>
        protected IStyle _calculateStyle(
            ISankeyNodeStyleBuilder nodeStyleBuilder,
            ISankeyNodeView nodeView,
            IRenderContext context
            )
        {
            // Only the normal style is always built; the others stay null unless their case
            // applies.
            IStyle normalStyle = null;
            IStyle selectedStyle = null;
            IStyle hoverStyle = null;
            IStyle unselectedStyle = null;

            normalStyle = nodeStyleBuilder._buildNodeStyle(nodeView);

            // Selected or unselected styling applies only while something in the plot area is
            // selected. The node counts as selected if its own flag is set or the render context
            // says so.
            if (context.hasSelectionInPlotArea)
            {
                if (_isSelected() || context.selected)
                {
                    selectedStyle = nodeStyleBuilder._buildNodeSelectedStyle(this);
                }
                else
                {
                    unselectedStyle = nodeStyleBuilder._buildNodeUnselectedStyle(this);
                }
            }

            if (_isHover())
            {
                hoverStyle = nodeStyleBuilder._buildNodeHoverStyle(nodeView);
            }

            // Styles are applied onto a fresh style in this order: normal, selected, unselected,
            // then hover, with null layers passed as they are. For example, a hovered node that is
            // not selected, while another node is selected, gets normal, then unselected, then
            // hover.
            var style = _StyleUtility._buildStyle();

            _StyleUtility._applyAllStyle(style, normalStyle);
            _StyleUtility._applyAllStyle(style, selectedStyle);
            _StyleUtility._applyAllStyle(style, unselectedStyle);
            _StyleUtility._applyAllStyle(style, hoverStyle);

            return style;
        }

        /// <exclude/>
        private IStyle _buildTooltipStyle(
            ISankeyPlotDefinition plotDefinition,
            Options.IPlotConfigTooltipOption tooltipOptionConfig
            )
        {
            //tooltip style初始值
            var tooltipStyle = _StyleCloneMaker._styleCloneMaker._cloneOf(
                _ViewUtility._defaultTextStyle());

            // The tooltip style starts from a copy of the default text style. Global chart fill,
            // line and text settings are applied next, then the tooltip's own fill and line, then
            // the plot's text style, and last the tooltip's text style.
            var dvConfigOption = plotDefinition._dvConfigOption;

            _OptionUtility._applyFillOption(tooltipStyle, dvConfigOption.style.backgroundColor);

            _OptionUtility._applyLineStyleFromStyleOption(tooltipStyle, dvConfigOption.style);

            _OptionUtility._applyTextStyleOption(tooltipStyle, dvConfigOption.textStyle);

            _OptionUtility._applyFillOption(tooltipStyle, tooltipOptionConfig.style.backgroundColor);

            _OptionUtility._applyLineStyleFromStyleOption(tooltipStyle, tooltipOptionConfig.style);

            _OptionUtility._applyTextStyleOption(tooltipStyle, plotDefinition._plotConfigOption.textStyle);

            _OptionUtility._applyTextStyleOption(tooltipStyle, tooltipOptionConfig.textStyle);

            return tooltipStyle;
        }

        /// <exclude/>
        protected string _toHtml(string str)
        {
            // Null input and input that trims to empty both give an empty string, which
            // _tooltipContent treats as no tooltip.
            if (str == null)
            {
                return "";
            }

            if (StringExtension.trim(str).Length <= 0)
            {
                return "";
            }

            // Text is split only on "\n"; each line becomes one started and ended line in the
            // builder. Its segments come from StringObject._parse, so "A\nB" yields two HTML
            // lines.
            var lines = StringExtension.split(str, "\n");

            var builder = new _ContentHtmlBuilder();

            foreach (var line in lines)
            {
                builder._startLine();
                var values = StringObject._parse(line);
                foreach (var stringObj in values)
                {
                    builder._append(stringObj);
                }
                builder._endLine();
            }

            return builder._html();
        }
    }
}
