using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;

namespace GrapeCity.ActiveReports.Dashboard
{
  /// <summary>
  /// Represents the DisplayNameAttribute with localized value.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
  internal sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
  {
    /// <summary>
    /// Resolved on every read, so the name follows the current UI culture.
    /// </summary>
    private readonly string _resourceKey;

    /// <summary>
    /// Initializes a new instance of the <see cref="LocalizedDisplayNameAttribute"/> class.
    /// </summary>
    /// <param name="resourceKey">The resource key.</param>
    public LocalizedDisplayNameAttribute(string resourceKey)
    {
      _resourceKey = resourceKey;
    }

    /// <summary>
    /// Gets the name stored in this attribute.
    /// </summary>
    /// <returns>The name stored in this attribute.</returns>
    public override string DisplayName => Resources.ResourceManager.GetString(_resourceKey);
  }
}
