namespace GrapeCity.DataVisualization.Chart
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Represents a legend symbol color builder for default color.
    /// </summary>
    public class _DefaultLegendSymbolColorBuilder : ILegendSymbolColorBuilder
    {
        private static ILegendSymbolColorBuilder defaultBuilder;

        /// <summary>
        /// Gets the default legend symbol color builder.
        /// </summary>
        /// <returns>Legend symbol color builder.</returns>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static ILegendSymbolColorBuilder _defaultLegendSymbolColorBuilder()
        {
            if (defaultBuilder == null)
            {
                defaultBuilder = new _DefaultLegendSymbolColorBuilder();
            }

            return defaultBuilder;
        }

        /// <summary>
        /// Builds the color of legend symbol.
        /// </summary>
        /// <param name="legendSymbolView">Legend View</param>
        /// <returns>The color of default legend symbol.</returns>
        public IColor _buildLegendSymbolColor(ILegendSymbolView legendSymbolView)
        {
            var itemView = legendSymbolView._legendItemView();
            var color = itemView._data._color();
            // A legend-wide icon color takes precedence over each item's own color.
            if (itemView._legendView()._iconColor() != null)
            {
                color = itemView._legendView()._iconColor();
            }

            // When neither the legend nor the item gives a color, the default style color is used,
            // so the result is never null.
            if (color == null)
            {
                return _CssColor._defaultStyleColor();
            }

            return color;
        }
    }
}
