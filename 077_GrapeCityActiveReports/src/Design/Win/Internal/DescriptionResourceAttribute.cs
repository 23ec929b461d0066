/*
 * Gives a component-model description whose text is looked up by resource key in CommonResources
 * each time Description is read, rather than being fixed when the attribute is applied.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  [AttributeUsage(AttributeTargets.All)]
  internal class DescriptionResourceAttribute : DescriptionAttribute
  {
    private readonly string _resourceName;

    internal DescriptionResourceAttribute(string resourceName) => _resourceName = resourceName;

    public override string Description => CommonResources.ResourceManager.GetString(_resourceName);
  }
}
