/*
 * Legend symbol that draws a regular point symbol until a size is set, and after that draws the
 * letter A in the item's text style, scaled by that size. The font size is taken from an explicit
 * font size text, or else from data labels scoped to DataPoint, or else from a base of 14; twice
 * the size delta is then added. _measureSymbolSize applies this rule to the related point views'
 * text style, and render applies it to the style builder's text style.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextLegendSymbolView : _LegendSymbolView, ICartesianLegendSymbolView, ILegendSymbolView
    {
        /// <summary>
        /// Returned unchanged by _showSymbol; no series style can override it.
        /// </summary>
        private readonly bool symbols;
        private IColor _color;

        public _TextLegendSymbolView(bool symbols) : base(_CartesianLegendSymbolColorBuilder._cartesianLegendSymbolColorBuilder(), _TextLegendSymbolStyleBuilder._textLegendSymbolStyleBuilder())
        {
            this.symbols = symbols;
            return;
        }

        /// <summary>
        /// The font size used when neither an explicit size text nor a data label font size is
        /// found.
        /// </summary>
        public const double __baseFontSize = 14.0;

        public override bool _showSymbol()
        {
            return this.symbols;
        }

        protected override void _applyOther()
        {
            ISeriesStyleOption seriesStyle = null;
            if (_LegendUtility._isType(this._legendItemView()._data._legend, LegendType.Size))
            {
            }
            else
            {
                seriesStyle = _LegendUtility._getRelativedSeriesViewStyle(this);
                if (seriesStyle != null)
                {
                    _DataPointStyleOptionExtension._mergeDataPointStyleOption(this._getDataPointStyleOption(), seriesStyle);
                }
            }
            return;
        }

        public IColor _sameColor()
        {
            if (this._color == null)
            {
                this._color = _LegendUtility._getRelatedPointViewsColor(this);
            }
            return this._color;
        }

        private string _getDeltaSize(double delta, string fontSizeText)
        {
            double fontSize = __baseFontSize;
            // With no explicit size, every data label definition scoped to DataPoint is checked,
            // and the last one that has a font size wins.
            if (fontSizeText == null)
            {
                foreach (var dataLabelDefinition in this._legendItemView()._legendView()._data()._getDefinition()._plotDefinition._dataLabelDefinitions())
                {
                    if (!(dataLabelDefinition._getDataLabelOption().scope == "DataPoint")) continue;

                    var labelFontSize = dataLabelDefinition._getDataLabelOption().textStyle.fontSize;
                    if (labelFontSize != null)
                    {
                        fontSize = Functions.parseFloat(labelFontSize);
                    }
                }
            }
            else
            {
                fontSize = Functions.parseFloat(fontSizeText);
            }
            // Each unit of delta adds two to the font size: a base of 14 with delta 3 gives "20".
            return NumberExtension.toString(fontSize + delta * 2.0);
        }

        public override ISize _measureSymbolSize(IRender render, double size)
        {
            ITextStyleOption textStyle = null;
            string fontSize = null;
            render.beginTransform();
            textStyle = _LegendUtility._getRelatedPointViewsTextStyle(this);
            if (textStyle != null)
            {
                fontSize = textStyle.fontSize;
            }
            render.fontSize = this._getDeltaSize(size, fontSize);
            double singleLineStringHeight = render.measureSingleLineString("A").height;
            render.restoreTransform();
            // The width is 1.2 times the line height but at least 16: a height of 20 gives 24 by
            // 20, and a height of 10 gives 16 by 10.
            return new Size(Math.Max(singleLineStringHeight * 1.2, 16), singleLineStringHeight);
        }

        public override void render(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // With no size set, the default policy resolves the shape from several inputs: the
            // point value (only for value-point items), the style's shape, the symbol's own shape
            // and the plot's default shape. If no definition results, nothing is drawn.
            if (!this._size.HasValue)
            {
                IItemizedLegendItemDataModel itemData = this._legendItemView()._data;
                IStyle symbolStyle = this._styleBuilder._buildLegendSymbolStyle(this, context, itemData._getSymbol()._showSymbol());
                DataValueType value = itemData is _ItemizedValuePointLegendItem ? (itemData as _ItemizedValuePointLegendItem).value : null;
                string styleShape = this._getStyleSymbolShape();
                string shape = this._shape;
                string defaultShape = this._getDefaultShape(this._getPlotDefinition());
                ISymbolDefinition symbolDefinition = SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinition(this._getPlotDefinition()._getSymbolDefinitionProviderList(), value, styleShape, shape, defaultShape);
                if (symbolDefinition != null)
                {
                    IRectangle symbolRectangle = this._getSymbolRectangle(rectangle);
                    symbolDefinition.createSymbol(symbolRectangle, symbolStyle, null, null).render(render, context);
                }
                return;
            }
            render.beginTransform();
            IStyle textStyle = (this._styleBuilder as ITextLegendSymbolStyleBuilder)._buildLegendSymbolTextStyle(this, context);
            _StyleUtility._applyAllStyle(render, textStyle);
            // The font size is the style builder's text font size plus twice the stored size,
            // falling back to the data label settings when the style gives no font size.
            render.fontSize = this._getDeltaSize(this._size.Value, textStyle.fontSize);
            // The letter is centered horizontally and clipped to the rectangle.
            render.drawMultiLineString("A", rectangle, TextOverflow.Clip, HAlign.Center, null, null, null);
            render.restoreTransform();
            return;
        }
    }
}
