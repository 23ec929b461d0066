/*
 * Supplies property-grid category names, using the framework's built-in localization first and the
 * chart's string resources for any category it doesn't recognize.
 */
using System.Text;

namespace GrapeCity.ActiveReports.Chart.Attributes
{
	internal sealed class LocalizedCategoryAttribute : System.ComponentModel.CategoryAttribute
	{
		public LocalizedCategoryAttribute(string category) : base(category) { }

		protected override string GetLocalizedString(string value)
		{
			return base.GetLocalizedString(value) ?? GrapeCity.ActiveReports.Chart.Globalization.strings.ResourceManager.GetString(value);
		}
	}
}
