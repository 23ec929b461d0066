using System;
using System.Globalization;

namespace GrapeCity.ActiveReports.Rendering.Components
{
  /// <summary>
  /// Immutable; unique identifier for runtime instances of report items during layout and rendering. Generates a string in the following format: {Report name}/{Report item name}/{Scoping context ID}
  /// </summary>
  public struct ReportItemKey : IEquatable<ReportItemKey>
  {
    private const string Separator = "/";

    /// <summary>
    /// Represents an empty key.
    /// </summary>
    public static readonly ReportItemKey Null = new ReportItemKey(-1, null, null);

    /// <summary>
    /// Reference to report name.
    /// </summary>
    public readonly string ReportName;

    /// <summary>
    /// Reference to report item name.
    /// </summary>
    public readonly string Name;

    /// <summary>
    /// Reference to report item scope ID.
    /// </summary>
    public readonly int ScopeId;

    /// <summary>
    /// Constructor
    /// </summary>    
    public ReportItemKey(int scopeId, string name, string reportName)
    {
      // Nulls become empty strings so Equals, GetHashCode and ToString never see null.
      ReportName = reportName ?? string.Empty;
      Name = name ?? string.Empty;
      ScopeId = scopeId;
    }

    /// <summary>
    /// Returns the key in the format {Report name}/{Report item name}/{Scoping context ID}
    /// </summary>
    public override string ToString()
    {
      // For example report "R", item "Tb1", scope 5 gives "R/Tb1/5".
      return ReportName + Separator + Name + Separator + ScopeId;
    }

    #region Comparable

    public bool Equals(ReportItemKey other)
    {
      // Item names compare ignoring case, but report names compare case-sensitively.
      return ScopeId == other.ScopeId &&
             string.Equals(Name, other.Name, StringComparison.InvariantCultureIgnoreCase) &&
             Equals(ReportName, other.ReportName);
    }

    public override bool Equals(object obj)
    {
      return obj is ReportItemKey && Equals((ReportItemKey)obj);
    }

    public override int GetHashCode()
    {
      // Name is upper-cased before hashing to agree with the case-insensitive Equals; ReportName
      // uses its exact text since it compares exactly.
      return ScopeId ^ Name.ToUpper().GetHashCode() ^ ReportName.GetHashCode();
    }
    #endregion

    ///<summary>
    ///Reconstructs an instance from a string generated via ToString().
    ///</summary>
    public static explicit operator ReportItemKey(string s)
    {
      if (s == null) s = string.Empty;
      var parts = s.Split(new[] { Separator }, StringSplitOptions.None);
      // Any string that does not split into exactly three parts, including names containing "/",
      // gives Null.
      if (parts.Length != 3) return Null;
      int scope;
      // The scope is parsed with invariant culture, matching the number that ToString writes.
      if (!int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out scope))
        return Null;
      return new ReportItemKey(scope, parts[1], parts[0]);
    }
  }
}
