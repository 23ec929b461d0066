/*
 * Legend symbol that shows the letter "A" when a symbol size is set, and otherwise draws a shape
 * symbol picked by the default symbol definition policy. _measureSymbolSize and render both size
 * the font through getFontSize, which adds twice the symbol size to a base font size. _applyOther
 * merges the related series style except for size legends, and _sameColor caches the related point
 * views' color.
 */
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextLegendSymbolView : _LegendSymbolView, ICartesianLegendSymbolView
    {
        /// <summary>
        /// Base font size used when neither a text style nor any data label supplies one.
        /// </summary>
        public const double __baseFontSize = 14;
        private readonly bool showSymbols;
        private IColor cachedColor;

        public _TextLegendSymbolView(bool symbols) : base(_CartesianLegendSymbolColorBuilder._cartesianLegendSymbolColorBuilder(), _TextLegendSymbolStyleBuilder._textLegendSymbolStyleBuilder())
        {
            this.showSymbols = symbols;
        }

        public override bool _showSymbol()
        {
            return this.showSymbols;
        }

        protected override void _applyOther()
        {
            if (_LegendUtility._isType(this._legendItemView()._data._legend, Options.LegendType.Size))
            {
                return;
            }
            Options.ISeriesStyleOption options = _LegendUtility._getRelativedSeriesViewStyle(this);
            if (options == null)
            {
                return;
            }
            this._getDataPointStyleOption()._mergeDataPointStyleOption(options);
        }

        public IColor _sameColor()
        {
            if (this.cachedColor == null)
            {
                this.cachedColor = _LegendUtility._getRelatedPointViewsColor(this);
            }
            return this.cachedColor;
        }

        private string getFontSize(double size, string fontSize)
        {
            double result = __baseFontSize;
            // An explicit font size wins; only without one are the plot's data label definitions
            // scanned.
            if (fontSize != null)
            {
                result = Functions.parseFloat(fontSize);
            }
            else
            {
                var pointFontDefinition = this._legendItemView()._legendView()._data()._getDefinition()._plotDefinition._dataLabelDefinitions();
                // Each DataPoint-scope label with a font size overwrites result, so the last such
                // label in the list decides; other scopes and labels without a size are skipped.
                foreach (var pointFontDefinition1 in pointFontDefinition)
                {
                    if (pointFontDefinition1._getDataLabelOption().scope != "DataPoint")
                    {
                        continue;
                    }
                    var labelFontSize = pointFontDefinition1._getDataLabelOption().textStyle.fontSize;
                    if (labelFontSize == null)
                    {
                        continue;
                    }
                    result = Functions.parseFloat(labelFontSize);
                }
            }
            // Twice the symbol size is added to the base, e.g. base 14 and size 3 give 20.
            return NumberExtension.toString(result + size * 2);
        }

        public override ISize _measureSymbolSize(IRender render, double size)
        {
            render.beginTransform();
            string fontSize = null;
            // Measurement takes the font size from the related point views' text style, while
            // render takes it from the style builder's text style, so the two can differ.
            var textStyle = _LegendUtility._getRelatedPointViewsTextStyle(this);
            if (textStyle != null)
            {
                fontSize = textStyle.fontSize;
            }
            render.fontSize = this.getFontSize(size, fontSize);
            // The measured line height of "A" becomes the symbol height, and the width is derived
            // from 1.2 times that height.
            var height = render.measureSingleLineString("A").height;
            render.restoreTransform();
            return new Size(TypeScript.Math.b(height * 1.2, 16), height);
        }

        public override void render(IRender render, IRectangle rectangle, IRenderContext context)
        {
            // A set _size selects the text form; without it the shape path below is used.
            if (this._size != null)
            {
                render.beginTransform();
                var textStyle = ((ITextLegendSymbolStyleBuilder)this._styleBuilder)._buildLegendSymbolTextStyle(this, context);
                _StyleUtility._applyAllStyle(render, textStyle);
                render.fontSize = this.getFontSize(this._size.Value, textStyle.fontSize);
                render.drawMultiLineString("A", rectangle, Options.TextOverflow.Clip, Options.HAlign.Center);
                render.restoreTransform();
            }
            else
            {
                var legendItemData = this._legendItemView()._data;
                var style = this._styleBuilder._buildLegendSymbolStyle(this, context, legendItemData._getSymbol()._showSymbol());
                GrapeCity.DataVisualization.Options.DataValueType value = null;
                // Only itemized value point legend items supply a value for choosing the symbol
                // definition; every other item passes null.
                if (legendItemData is _ItemizedValuePointLegendItem valuePointLegendItem)
                {
                    value = valuePointLegendItem.value;
                }
                var symbolDefinition = SymbolDefinitionGetPolicy.defaultSymbolDefinitionGetPolicy().getSymbolDefinition(this._getPlotDefinition()._getSymbolDefinitionProviderList(), value, this._getStyleSymbolShape(), this._shape, this._getDefaultShape(this._getPlotDefinition()));
                // When the policy finds no definition, nothing is drawn for this symbol.
                if (symbolDefinition != null)
                {
                    var symbolRectangle = this._getSymbolRectangle(rectangle);
                    symbolDefinition.createSymbol(symbolRectangle, style, null, null).render(render, context);
                }
            }
        }
    }
}
