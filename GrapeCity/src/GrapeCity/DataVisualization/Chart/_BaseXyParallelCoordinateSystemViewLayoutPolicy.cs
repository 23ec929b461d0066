/*
 * Works out a minimum size inside a given inner rectangle from an optional size option. Width and
 * height are handled separately, as a capped percentage of the inner size or as a pixel value no
 * larger than it.
 */
using GrapeCity.DataVisualization.TypeScript;
using System;
using Options = GrapeCity.DataVisualization.Options;
using TSMath = GrapeCity.DataVisualization.TypeScript.Math;
namespace GrapeCity.DataVisualization.Chart {
public abstract class _BaseXyParallelCoordinateSystemViewLayoutPolicy : _BaseCoordinateSystemViewLayoutPolicy<IXyParallelCoordinateSystemView> {
/// <summary>
/// Returns null when no option is given; otherwise any dimension without a positive Percentage or
/// Pixel value stays 0.
/// </summary>
protected ISize _calculateMinSizeValue(IRectangle innerRectangle, Options.ISizeOption minSizeOption) {
   if (minSizeOption == null)
    return null;
   ISize minSize = new Size(0, 0);
   Options.IValueOption xAxisMinWidth = minSizeOption.width;
   if (xAxisMinWidth != null) {
   if (xAxisMinWidth.type == Options.ValueOptionType.Percentage && xAxisMinWidth.value > 0) {
    // Percentages above 1 are capped at 1, so 1.5 gives the full width; 0.25 of a 400 wide
    // rectangle gives 100.
    minSize.width = (xAxisMinWidth.value > 1 ? 1 : xAxisMinWidth.value) * innerRectangle.width;
} else if (xAxisMinWidth.type == Options.ValueOptionType.Pixel && xAxisMinWidth.value > 0) {
    // A pixel minimum never exceeds the available width, so 500 against 400 gives 400.
    minSize.width = TSMath.Min(innerRectangle.width, xAxisMinWidth.value);
}}
   Options.IValueOption yAxisMinHeight = minSizeOption.height;
   if (yAxisMinHeight != null) {
   if (yAxisMinHeight.type == Options.ValueOptionType.Percentage && yAxisMinHeight.value > 0) {
    minSize.height = (yAxisMinHeight.value > 1 ? 1 : yAxisMinHeight.value) * innerRectangle.height;
} else if (yAxisMinHeight.type == Options.ValueOptionType.Pixel && yAxisMinHeight.value > 0) {
    minSize.height = TSMath.Min(innerRectangle.height, yAxisMinHeight.value);
}}
   return minSize;
}
}
}
