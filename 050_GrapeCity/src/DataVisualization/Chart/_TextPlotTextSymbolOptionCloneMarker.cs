/*
 * Copies a text plot symbol option into a new option. The clone shares the source's underlying
 * option and copies shape, height and width directly. Style is deep-cloned through the overlay
 * style clone maker, and a null style stays null.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextPlotTextSymbolOptionCloneMarker : ICloneMaker<ITextPlotTextSymbolOption>
    {
        /// <summary>
        /// Shared instance, created by the static constructor.
        /// </summary>
        public static readonly _TextPlotTextSymbolOptionCloneMarker _textPlotTextSymbolOptionCloneMarker;
        public ITextPlotTextSymbolOption _cloneOf(ITextPlotTextSymbolOption other)
        {
            _TextPlotTextSymbolOption @this = new _TextPlotTextSymbolOption(default(JsonElement?), false);
            @this._setOption(other.option());
            @this.shape = other.shape;
            @this.height = other.height;
            @this.width = other.width;
            @this.style = ((other.style == null) ? null : _OverlayStyleOptionCloneMarker._overlayStyleOptionCloneMarker._cloneOf(other.style));
            return @this;
        }
        static _TextPlotTextSymbolOptionCloneMarker()
        {
            _TextPlotTextSymbolOptionCloneMarker._textPlotTextSymbolOptionCloneMarker = new _TextPlotTextSymbolOptionCloneMarker();
        }
    }
}
