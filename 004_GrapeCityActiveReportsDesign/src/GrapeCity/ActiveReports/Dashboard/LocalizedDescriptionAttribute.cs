using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;

namespace GrapeCity.ActiveReports.Dashboard
{
  /// <summary>
  /// Specifies a description for a property or event (primarily for a series)
  /// </summary>
  [System.AttributeUsage(System.AttributeTargets.Property)]
  internal sealed class LocalizedDescriptionAttribute : DescriptionAttribute
  {
    /// <summary>
    /// Resolved on every read, so the text follows the current UI culture.
    /// </summary>
    private readonly string _resourceKey;

    /// <summary>
    /// Initializes a new instance of the <see cref="LocalizedDescriptionAttribute"/> class.
    /// </summary>
    /// <param name="resourceKey">The resource key.</param>
    public LocalizedDescriptionAttribute(string resourceKey)
    {
      _resourceKey = resourceKey;
    }

    /// <summary>
    /// Gets the description stored in this attribute.
    /// </summary>
    /// <returns>The description stored in this attribute.</returns>
    public override string Description => Resources.ResourceManager.GetString(_resourceKey);
  }
}
