/*
 * Builds a _StrokeWidthOption from optional per-side widths, setting only the sides that are
 * given.
 */
using System;
using GrapeCity.DataVisualization.TypeScript;
using StringWithOptions = System.String;
using NumberWithOptions = System.Double;
using BooleanWithOptions = System.Boolean;
using DimensionsWithOptions = System.Collections.Generic.List<System.Double>;

namespace GrapeCity.DataVisualization.Chart {
public class _StrokeWidthUtility {
/// <summary>
/// Sides passed as null are left untouched and keep whatever value the new option starts with; for
/// example, _buildStrokeWidth(top: 2) sets only top to 2.
/// </summary>
public static GrapeCity.DataVisualization.Options._StrokeWidthOption _buildStrokeWidth(NumberWithOptions? left = null, NumberWithOptions? top = null, NumberWithOptions? right = null, NumberWithOptions? bottom = null) {
var result = new GrapeCity.DataVisualization.Options._StrokeWidthOption();
if (left != null) {
result.left = (NumberWithOptions)(left);
}
if (top != null) {
result.top = (NumberWithOptions)(top);
}
if (right != null) {
result.right = (NumberWithOptions)(right);
}
if (bottom != null) {
result.bottom = (NumberWithOptions)(bottom);
}
return result;
}
}
}
