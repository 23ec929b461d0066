/*
 * Category attribute that resolves category names through the chart's string resources.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
    /// <summary>
    /// Automatically accesses embedded localized strings.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class LocalizedCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// Runs once before first use of the attribute and registers the strings resource type with
        /// CultureAwareResourceManager.
        /// </summary>
        static LocalizedCategoryAttribute()
        {
            //common chart strings
            CultureAwareResourceManager.InjectResourceManager(typeof(GrapeCity.ActiveReports.Chart.Win.Globalization.strings));
        }

        public LocalizedCategoryAttribute(string category)
            : base(category)
        {
        }

        protected override string GetLocalizedString(string value)
        {
            // The base returns a localized name only for built-in categories and null otherwise;
            // in that case the key is looked up in the chart strings.
            return base.GetLocalizedString(value) ?? GrapeCity.ActiveReports.Chart.Win.Globalization.strings.ResourceManager.GetString(value);
        }
    }
}
