using System;

namespace GrapeCity.ActiveReports.PageReportModel
{
  /// <summary>
  /// Description of the ChartAxisTitle.
  /// </summary>
  [Serializable]
  public sealed class ChartAxisTitle : Title
  {
    /// <summary>
    /// Constructs an instance of <see cref="ChartAxisTitle"/>
    /// </summary>
    public ChartAxisTitle()
      : base()
    {
    }

    /// <summary>
    ///      The orientation applied to the axis title.
    /// </summary>
    public AxisTextOrientation TextOrientation { get; set; }
  }
}
