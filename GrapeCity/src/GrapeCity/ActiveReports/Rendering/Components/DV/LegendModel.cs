namespace GrapeCity.ActiveReports.Rendering.Components.DV
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using PageReportModel.DV;
  using GrapeCity.DataVisualization.Chart;

  /// <summary>
  /// Defines the legend information.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct LegendModel
  {
    /// <summary>
    /// An immutable value holding the title, bounds and type of one legend within a plot area.
    /// </summary>
    internal LegendModel(string title, RectangleF bounds, GrapeCity.DataVisualization.Options.LegendType type)
    {
      Title = title;
      Bounds = bounds;
      Type = type;
    }

    /// <summary>
    /// Defines the legend title.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public string Title { get; }

    /// <summary>
    /// Defines the legend bounds.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public RectangleF Bounds { get; }

    /// <summary>
    /// Defines the legend type.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public GrapeCity.DataVisualization.Options.LegendType Type { get; }
  }
}
