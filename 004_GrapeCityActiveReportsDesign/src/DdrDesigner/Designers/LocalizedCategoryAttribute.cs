/*
 * Supplies a property-grid category attribute whose text falls back to a resource string named
 * "Category" plus the category value whenever the base lookup returns null.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Resources.Ddr;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string category) : base(category)
        {
        }

        protected override string? GetLocalizedString(string value)
        {
            return base.GetLocalizedString(value) ?? Resources.Ddr.Resources.ResourceManager.GetString("Category" + value);
        }
    }
}
