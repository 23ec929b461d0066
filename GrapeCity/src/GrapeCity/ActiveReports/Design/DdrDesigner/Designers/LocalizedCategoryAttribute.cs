/*
 * Category attribute whose display text comes from the base lookup or, when that returns null,
 * from the designer resource string named "Category" plus the category name.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
  [AttributeUsage(AttributeTargets.All)]
  internal sealed class LocalizedCategoryAttribute : CategoryAttribute
  {
    public LocalizedCategoryAttribute(string name) : base(name)
    {
    }

    protected override string GetLocalizedString(string value) =>
      base.GetLocalizedString(value) ?? Resources.Ddr.Resources.ResourceManager.GetString("Category" + value);
  }
}
