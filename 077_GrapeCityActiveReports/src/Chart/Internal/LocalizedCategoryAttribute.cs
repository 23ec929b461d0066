/*
 * Supplies property-grid category names, looking up categories the framework doesn't recognise in
 * the chart's string resources.
 */
using System.ComponentModel;
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class LocalizedCategoryAttribute : CategoryAttribute
	{
		public LocalizedCategoryAttribute(string category)
			: base(category)
		{
		}

		protected override string GetLocalizedString(string value)
		{
			// The framework's standard categories come first; for any other name it returns null,
			// so the chart resources are tried next.
			return base.GetLocalizedString(value) ?? GrapeCity.ActiveReports.Chart.Globalization.strings.ResourceManager.GetString(value);
		}
	}
}
