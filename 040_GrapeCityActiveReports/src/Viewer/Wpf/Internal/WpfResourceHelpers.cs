/*
 * Attributes whose Description and DisplayName are looked up by resource name in WpfResources each
 * time they are read, so the text follows the current UI culture.
 */
using GrapeCity.ActiveReports.Viewer.Wpf;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Wpf.Internal
{
  [AttributeUsage(AttributeTargets.All)]
  internal class ResourceDescriptionAttribute : DescriptionAttribute
  {
    private readonly string _resourceName;
    internal ResourceDescriptionAttribute(string resourceName) { this._resourceName = resourceName; }
    /// <summary>
    /// GetString returns null when no resource has that name.
    /// </summary>
    public override String Description { get { return WpfResources.ResourceManager.GetString(_resourceName); } }
  }
  internal class ResourceDisplayNameAttribute : DisplayNameAttribute 
  {
    private readonly string _resourceName;
    public ResourceDisplayNameAttribute(string resourceName) { this._resourceName = resourceName; }
    public override String DisplayName { get { return WpfResources.ResourceManager.GetString(_resourceName); } }
  }
}
