/*
 * Builds a padding option from up to four optional side values, each converted to a pixel value;
 * sides left null keep whatever the newly constructed option holds.
 */
using System.Text.Json;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public class _PaddingUtility
    {
        public static _PaddingOption _buildPadding(double? left = null, double? top = null, double? right = null, double? bottom = null)
        {
            var padding = new _PaddingOption(default(JsonElement?), false);

            // Named arguments pick sides, e.g. _buildPadding(top: 8) assigns only top an 8-pixel
            // value.
            if (left != null)
                padding.left = _ValueOptionExtension._pixelValueOption(left.Value);

            if (top != null)
                padding.top = _ValueOptionExtension._pixelValueOption(top.Value);

            if (right != null)
                padding.right = _ValueOptionExtension._pixelValueOption(right.Value);

            if (bottom != null)
                padding.bottom = _ValueOptionExtension._pixelValueOption(bottom.Value);

            return padding;
        }
    }
}
