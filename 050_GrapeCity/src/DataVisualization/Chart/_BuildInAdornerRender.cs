/*
 * Default adorner renderer that draws a small filled, outlined dot at each given point using one
 * shared style. A single shared instance is exposed, and the style is built lazily on first
 * render.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart.Plots;
using System.Runtime.CompilerServices;

namespace GrapeCity.DataVisualization.Chart
{
  public class _BuildInAdornerRender : IAdornerRender
  {
    public static readonly _BuildInAdornerRender _buildInAdornerRender = new _BuildInAdornerRender();
    private static IStyle _defaultStyle;
    private const int _radius = 3;
    /// <summary>
    /// Synchronized so concurrent first renders build the shared style only once.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    private static IStyle _createDefaultStyle()
    {
      if (_defaultStyle == null)
      {
        _defaultStyle = _StyleUtility._buildStyle(null, "#B3D6F2", null, "#047AD8", 1, null, null);
      }
      return _defaultStyle;
    }
    public void render(IRender render, List<IPoint> points)
    {
      var style = _createDefaultStyle();
      // The begin and restore calls bracket the style change, so the style applied here is not
      // left on the render for later drawing.
      render.beginTransform();
      _StyleUtility._applyStyle(render, style);
      foreach (var p in points)
      {
        // The same value is passed for both dimensions, so every marker is round.
        render.drawEllipse(p.x, p.y, _radius, _radius, null, null);
      }
      render.restoreTransform();
    }
  }
}
