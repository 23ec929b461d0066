using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering
{
  /// <summary>
  /// Represents settings of interactive filter.
  /// </summary>
  public struct InteractiveFilterState
  {
    /// <summary>
    /// Gets or sets <see cref="Grouping"/> scope of the filter.
    /// </summary>
    public ScopeKey ScopeId { get; set; }

    /// <summary>
    /// Gets or sets <see cref="InteractiveFilterCondition"/> of the filter.
    /// </summary>
    public InteractiveFilterCondition Condition { get; set; }

    /// <summary>
    /// Gets or sets <see cref="Filter.Expression"/> of the filter.
    /// </summary>
    public string Expression { get; set; }

    /// <summary>
    /// Gets or sets <see cref="Filter.Values"/> of the filter.
    /// </summary>
    public object[] Values { get; set; }
  }
}
