using GrapeCity.ActiveReports.Core.Rendering.Interactivity;

namespace GrapeCity.ActiveReports.Rendering;

/// <summary>
/// Provides settings used to process a report.
/// </summary>
public struct ProcessSettings
{
  /// <summary>
  /// Gets or sets a boolean value that indicates whether the data source fields are to be re-queried.
  /// </summary>
  public bool ForceDataRefresh { get; set; }

  /// <summary>
  /// Gets or sets a boolean value that indicates whether the parameter value choices and parameter field values are to be re-queried.
  /// </summary>
  public bool ForceParameterDataRefresh { get; set; }

  /// <summary>
  /// Gets or sets a boolean value that indicates whether to skip validation of report parameters and options.
  /// </summary>
  public bool SkipValidation { get; set; }

  /// <summary>
  /// Gets or sets interactive report actions to execute.
  /// </summary>
  public ActionKey[] InteractiveActions { get; set; }

  /// <summary>
  /// Gets or sets interactive report filters to execute.
  /// </summary>
  public InteractiveFilterState[] InteractiveFilters { get; set; }
}
