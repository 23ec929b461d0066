/*
 * Draws pictorial bar points, where each bar's rectangle is filled with one stretched symbol or a
 * column or row of repeated symbols. The constructor copies the plugin options into read-only
 * fields, and _render looks up the symbol by shape name through the plot definition's providers,
 * then draws inside a group built from the bar's rectangle. Symbol size comes from the size option
 * list via the width and height helpers, which measure against the bar rectangle. In repeat mode
 * both sides measure against the bar's thickness. Rotation gains a half turn for reversed vertical
 * bars.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    /// <summary>
    /// render for plugin point views
    /// </summary>
    public class _PictorialBarCartesianPointViewRender : IViewRender, IQueryInterface
    {
        private readonly string _symbolShape;
        private readonly List<IValueOption> _symbolSize;
        private readonly bool _isRepeat;
        private readonly double? _symbolMargin;
        private readonly double? _symbolRotate;

        /// <summary>
        /// A null option leaves every field null or false, so the sizes fall back to the bar
        /// rectangle, the margin and rotation to zero, and the shape-name lookup receives null.
        /// </summary>
        public _PictorialBarCartesianPointViewRender(IPictorialBarPluginArgumentsOption option)
        {
            if (option != null)
            {
                this._symbolShape = option.symbolShape;
                this._symbolSize = option.symbolSize;
                this._isRepeat = option.symbolRepeat;
                this._symbolMargin = option.symbolMargin;
                this._symbolRotate = option.symbolRotate;
            }
            else
            {
                _symbolShape = null;
                _symbolSize = null;
                _isRepeat = false;
                _symbolMargin = null;
                _symbolRotate = null;
            }
        }
        public void _render(IView view, IRender render, IRenderContext context)
        {
            // Only bar xy point views are drawn; any other view is ignored.
            if (!(view is IBarXyCartesianPointView))
                return;
            var bar = view as IBarXyCartesianPointView;

            IRectangle totalRect = bar._rectangle();
            // Assumes the plot view is a bar cartesian plot view; the cast gives null otherwise
            // and the next call would fail.
            var planRender = (bar._getPlotView() as IBarCartesianPlotView);
            ICartesianPlotDefinition planDefinition = planRender._getCartesianPlotDefinition();

            var providers = planDefinition._getSymbolDefinitionProviderList();
            ISymbolDefinition symbolDefinition = SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinitionWithName(providers, this._symbolShape);
            // An unknown shape name draws nothing for this point.
            if (symbolDefinition == null)
                return;

            var swapAxes = planDefinition._plotConfigOption.swapAxes;
            var reverse = bar._reversed();
            var _positive = bar._isPositive();

            var region = RegionBuilder.defaultRegionBuilder.buildRectangleRegion((double?)totalRect.left, (double?)totalRect.top, (double?)totalRect.width, (double?)totalRect.height);

            // Both drawing paths receive the group's render g rather than the outer render, so
            // every symbol is drawn inside the group built from the bar's rectangle.
            render.drawGroup(null, region, null, delegate (IRender g)
            {
                if (_isRepeat)
                {
                    this._renderSymbolsWithMargin(g, context, symbolDefinition, totalRect, swapAxes, reverse, _positive);
                    return;
                }
                this._renderSymbols(g, context, symbolDefinition, totalRect, swapAxes, reverse, _positive);
            });
        }
        public IQueryInterface queryInterface(string name)
        {
            // Only "IViewRender" is answered, with this object; any other name gives null.
            switch (name)
            {
                case "IViewRender":
                    return this;
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// draw a single symbol
        /// </summary>
        private void _renderSymbols(IRender context, IRenderContext renderContext, ISymbolDefinition symbolDefinition, IRectangle rect, bool swapAxes, bool reversed, bool _positive)
        {
            var rotate = _adjustSymbolRotate(this._symbolRotate, swapAxes, reversed);

            var symbolWidth = _getWidthFromProperties(this._symbolSize, rect, swapAxes, this._isRepeat);
            var symbolHeight = _getHeightFromProperties(this._symbolSize, rect, swapAxes, this._isRepeat);

            double x = 0;
            double y = 0;
            // Horizontal bars start at the left edge, centred vertically. Vertical bars are
            // centred horizontally and rest on the bottom edge. Example: a rectangle with left 10,
            // top 20, width 40 and height 100, with no size option, gives a 40 by 100 symbol at
            // (10, 20) that fills the bar.
            if (swapAxes)
            {
                x = rect.left;
                y = rect.center.y - symbolHeight / 2;
            }
            else
            {
                x = rect.center.x - symbolWidth / 2;
                y = rect.bottom - symbolHeight;
            }
            var symbolRect = new Rect(x, y, symbolWidth, symbolHeight);
            var symbol = symbolDefinition.createSymbol(symbolRect, context, rotate, SymbolLayout.Stretch);
            if (symbol != null)
                symbol.render(context, renderContext);
        }

        /// <summary>
        /// draw repeated symbols with margins
        /// </summary>
        private void _renderSymbolsWithMargin(IRender context, IRenderContext renderContext, ISymbolDefinition symbolDefinition, IRectangle rect, bool swapAxes, bool reversed, bool _positive)
        {
            var rotate = _adjustSymbolRotate(this._symbolRotate, swapAxes, reversed);
            var symbolWidth = _getWidthFromProperties(this._symbolSize, rect, swapAxes, this._isRepeat);
            var symbolHeight = _getHeightFromProperties(this._symbolSize, rect, swapAxes, this._isRepeat);
            var margin = this._symbolMargin ?? 0d;

            // A side under one pixel returns early, before the ceil division below, so no
            // near-zero divisor can produce a huge count.
            if (symbolWidth < 1 || symbolHeight < 1)
                return;

            if (swapAxes)
            {
                // The count ignores the margin, so with a margin the last symbols can reach past
                // the rectangle. Example: width 100 and symbol width 30 gives ceil(3.33) = 4
                // symbols.
                double columnCount = GrapeCity.DataVisualization.TypeScript.Math.ceil(rect.width / symbolWidth);
                for (var i = 0; i < columnCount; i++)
                {
                    var y = rect.center.y - symbolHeight / 2;
                    double x;
                    // When reversed equals _positive, symbols stack leftward from the right edge;
                    // otherwise they stack rightward from the left edge.
                    if (reversed == _positive)
                    {
                        x = rect.right - (i + 1) * symbolWidth - i * margin;
                    }
                    else
                        x = rect.left + i * symbolWidth + i * margin;

                    var symbolRect = new Rect(x, y, symbolWidth, symbolHeight);
                    var symbol = symbolDefinition.createSymbol(symbolRect, context, rotate, SymbolLayout.Stretch);
                    if (symbol != null)
                        symbol.render(context, renderContext);
                }
            }
            else
            {
                double rowCount = GrapeCity.DataVisualization.TypeScript.Math.ceil(rect.height / symbolHeight);
                for (var i = 0; i < rowCount; i++)
                {
                    var x = rect.center.x - symbolWidth / 2;
                    double y;
                    // When reversed differs from _positive, symbols stack upward from the bottom.
                    // Example: bottom 120, height 30, margin 5 gives y = 90, 55, 20, -15.
                    // Otherwise they stack downward from the top.
                    if (reversed != _positive)
                    {
                        y = rect.bottom - (i + 1) * symbolHeight - i * margin;
                    }
                    else
                        y = rect.top + i * symbolHeight + i * margin;

                    var symbolRect = new Rect(x, y, symbolWidth, symbolHeight);
                    var symbol = symbolDefinition.createSymbol(symbolRect, context, rotate, SymbolLayout.Stretch);
                    if (symbol != null)
                        symbol.render(context, renderContext);
                }
            }
        }

        /// <summary>
        /// Reads the first entry of the size list. Pixel is an absolute width and Percentage is a
        /// fraction of the parent width, so 0.5 on a 40 wide bar gives 20. A null list, an empty
        /// list, a null entry or another type keeps the full parent width.
        /// </summary>
        private double _getWidthFromProperties(List<IValueOption> symbolSizeProperty, IRectangle rectParentSize, bool swapAxes, bool isRepeat)
        {
            var parentWidth = _getRectWidth(rectParentSize, swapAxes, isRepeat);
            double width = parentWidth;
            if (symbolSizeProperty != null)
            {
                if (symbolSizeProperty.Count > 0)
                {
                    var widthOption = symbolSizeProperty[0];
                    if (widthOption != null)
                    {
                        var type = widthOption.type;
                        if (type == ValueOptionType.Pixel)
                        {
                            width = widthOption.value;
                        }
                        else if (type == ValueOptionType.Percentage)
                        {
                            width = parentWidth * widthOption.value;
                        }
                        // Negative results are clamped to zero, which also makes the repeat path
                        // return early.
                        if (width < 0)
                        {
                            width = 0;
                        }
                    }
                }
            }
            return width;
        }

        /// <summary>
        /// With one entry the same value sets both sides; otherwise the second entry sets the
        /// height, using the same Pixel and Percentage rules as the width.
        /// </summary>
        private double _getHeightFromProperties(List<IValueOption> symbolSizeProperty, IRectangle rectParentSize, bool swapAxes, bool isRepeat)
        {
            var parentHeight = _getRectHeight(rectParentSize, swapAxes, isRepeat);
            double height = parentHeight;
            if (symbolSizeProperty != null)
            {
                if (symbolSizeProperty.Count > 0)
                {
                    IValueOption heightOption;
                    if (symbolSizeProperty.Count == 1)
                    {
                        heightOption = symbolSizeProperty[0];
                    }
                    else
                    {
                        heightOption = symbolSizeProperty[1];
                    }
                    if (heightOption != null)
                    {
                        var type = heightOption.type;
                        if (type == ValueOptionType.Pixel)
                        {
                            height = heightOption.value;
                        }
                        else if (type == ValueOptionType.Percentage)
                        {
                            height = parentHeight * heightOption.value;
                        }
                        if (height < 0)
                        {
                            height = 0;
                        }
                    }
                }
            }
            return height;
        }

        private double _getRectWidth(IRectangle rect, bool swapAxes, bool isRepeat)
        {
            // Repeated horizontal bars measure symbol width against the bar's height, so with no
            // size option each symbol is a square of the bar's thickness.
            if (isRepeat && swapAxes)
            {
                return rect.height;
            }
            return rect.width;
        }

        private double _getRectHeight(IRectangle rect, bool swapAxes, bool isRepeat)
        {
            // Repeated vertical bars measure symbol height against the bar's width, giving squares
            // as thick as the bar when no size option is set.
            if (isRepeat && !swapAxes)
            {
                return rect.width;
            }
            return rect.height;
        }

        private double _adjustSymbolRotate(double? rotate, bool swapAxes, bool reversed)
        {
            // A null rotation counts as 0. Reversed vertical bars get 180 more degrees, so a
            // rotation of 30 becomes 210. Horizontal bars keep the configured value.
            double deg = rotate ?? 0d;
            if (!swapAxes && reversed)
            {
                deg += 180;
            }
            return deg;
        }
    }
}
