/*
 * Copies a text plot symbol option. It builds a new option with null JSON, sets it to the source's
 * underlying option(), and copies shape, height and width. The style is cloned through the overlay
 * style clone marker.
 */
using System.Text.Json;

using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextPlotTextSymbolOptionCloneMarker : ICloneMaker<ITextPlotTextSymbolOption>
    {
        public static readonly _TextPlotTextSymbolOptionCloneMarker _textPlotTextSymbolOptionCloneMarker = new _TextPlotTextSymbolOptionCloneMarker();

        public ITextPlotTextSymbolOption _cloneOf(ITextPlotTextSymbolOption other)
        {
            _TextPlotTextSymbolOption textSymbol = new _TextPlotTextSymbolOption((JsonElement?)null, false);

            textSymbol._setOption(other.option());

            textSymbol.shape = other.shape;
            textSymbol.height = other.height;
            textSymbol.width = other.width;
            // A null style stays null, and a non-null style gets its own copy from the style clone
            // marker.
            textSymbol.style = other.style == null ? null : _OverlayStyleOptionCloneMarker._overlayStyleOptionCloneMarker._cloneOf(other.style);

            return textSymbol;
        }
    }
}
