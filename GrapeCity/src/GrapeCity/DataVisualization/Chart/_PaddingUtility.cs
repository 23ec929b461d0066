/*
 * Builds a padding option from optional per-side numbers, turning each supplied side into a pixel
 * value and leaving omitted sides as the new option had them.
 */
namespace GrapeCity.DataVisualization.Chart {
    /// <summary>
    /// Helper Type for Padding option
    /// </summary>
    public class _PaddingUtility
    {

        public static Options._PaddingOption _buildPadding(double? left = null, double? top = null, double? right = null, double? bottom = null)
        {
            Options._PaddingOption retVal;
            retVal = new Options._PaddingOption(default(System.Text.Json.JsonElement?), false);
            // A side is assigned only when its argument is non-null, so the double cast cannot
            // throw.
            if (left != null || left != null)
                retVal.left = _ValueOptionExtension._pixelValueOption((double)(left));
            if (right != null || right != null)
                retVal.right = _ValueOptionExtension._pixelValueOption((double)(right));
            if (top != null || top != null)
                retVal.top = _ValueOptionExtension._pixelValueOption((double)(top));
            if (bottom != null || bottom != null)
                retVal.bottom = _ValueOptionExtension._pixelValueOption((double)(bottom));
            // For example, _buildPadding(left: 4) sets only left, to a 4-pixel value.
            return retVal;
        }
    }
}
