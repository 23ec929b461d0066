/*
 * Builds a ChartPadding from up to four optional side values, passing each given value through
 * LengthConverter2._pixelValueOption.
 */
namespace GrapeCity.ActiveReports.Core.ReportItems.Chart.Conversion
{
    internal class PaddingBuilder
    {
        public static ChartPadding _buildPadding(double? left = null, double? top = null, double? right = null, double? bottom = null)
        {
            var padding = new ChartPadding();
            // A null argument skips its side, which keeps whatever a new ChartPadding holds; with
            // no arguments the padding comes back as constructed.
            if (left.HasValue)
            {
                padding.left = LengthConverter2._pixelValueOption(left.Value);
            }
            if (top.HasValue)
            {
                padding.top = LengthConverter2._pixelValueOption(top.Value);
            }
            if (right.HasValue)
            {
                padding.right = LengthConverter2._pixelValueOption(right.Value);
            }
            if (bottom.HasValue)
            {
                padding.bottom = LengthConverter2._pixelValueOption(bottom.Value);
            }
            return padding;
        }
    }
}
