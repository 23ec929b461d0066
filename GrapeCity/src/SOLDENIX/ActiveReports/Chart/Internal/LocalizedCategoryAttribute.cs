/*
 * Supplies designer category attributes whose display text falls back to the chart string
 * resources.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class LocalizedCategoryAttribute : System.ComponentModel.CategoryAttribute
	{
		public LocalizedCategoryAttribute(string name)
			: base(name)
		{
		}

		protected override string GetLocalizedString(string value)
		{
			// Built-in category names resolve first; any other name is used as a resource key.
			return base.GetLocalizedString(value) ?? GrapeCity.ActiveReports.Chart.Globalization.strings.ResourceManager.GetString(value);
		}
	}
}
