/*
 * Supplies lazily created default styles, all in gray #666666, and finds the drawing view for a
 * view by walking up its owner chain. Each default style is built on its first request and cached
 * in a static field. Every later call returns that same instance.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart {
public class _ViewUtility {
static GrapeCity.DataVisualization.Chart.IStyle defaultFill;
static GrapeCity.DataVisualization.Chart.IStyle defaultTextStyle;
static GrapeCity.DataVisualization.Chart.IStyle defaultLine;
static GrapeCity.DataVisualization.Chart.IStyle defaultBorderStyle;
public static GrapeCity.DataVisualization.Chart.IStyle _defaultStyle() {
if (_ViewUtility.defaultFill == null) {
_ViewUtility.defaultFill = _StyleUtility._buildStyle(fill: "#666666", stroke: "#666666", strokeWidth: 1d);
}
// The cached style itself is returned, so changing its properties changes the default that every
// later caller sees.
return _ViewUtility.defaultFill;
}
public static GrapeCity.DataVisualization.Chart.IStyle _defaultTextStyle() {
if (_ViewUtility.defaultTextStyle == null) {
_ViewUtility.defaultTextStyle = _StyleUtility._buildStyle();
_ViewUtility.defaultTextStyle.textFill = "#666666";
}
return _ViewUtility.defaultTextStyle;
}
public static GrapeCity.DataVisualization.Chart.IStyle _defaultLineStyle() {
if (_ViewUtility.defaultLine == null) {
_ViewUtility.defaultLine = _StyleUtility._buildStrokeStyle(stroke: "#666666", strokeWidth: 1d);
}
return _ViewUtility.defaultLine;
}
public static GrapeCity.DataVisualization.Chart.IStyle _defaultBorderStyle() {
if (_ViewUtility.defaultBorderStyle == null) {
// Uses the same stroke as the default line style, but with a width of 0.
_ViewUtility.defaultBorderStyle = _StyleUtility._buildStrokeStyle(stroke: "#666666", strokeWidth: 0d);
}
return _ViewUtility.defaultBorderStyle;
}
/// <summary>获取与指定视图相关联的绘制视图，该视图可能是指定视图本身或其所有权视图。</summary>
/// <param name="view">视图。</param>
public static GrapeCity.DataVisualization.Chart.IDvView _dvView(GrapeCity.DataVisualization.Chart.IView view) {
// Climbs from the view through _getOwnerView until an IDvView is reached, and returns null if view
// is null or the chain ends first.
while (view != null) {
if (view is GrapeCity.DataVisualization.Chart.IDvView) {
return (GrapeCity.DataVisualization.Chart.IDvView)view;
}
view = view._getOwnerView();
}
return null;
}
}
}
