/*
 * Supplies descriptions that are looked up lazily in the chart's string resources, using the
 * constructor's text as the resource key.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Globalization;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	[System.AttributeUsage(System.AttributeTargets.All)]
	internal class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		private bool localized;
		/// <summary>
		/// Runs once, before any instance is created, so the injection precedes every lookup.
		/// </summary>
		static LocalizedDescriptionAttribute()
		{
			InjectableResourceManager.InjectTo(typeof(GrapeCity.ActiveReports.Chart.Globalization.strings));
		}

		public LocalizedDescriptionAttribute(string description)
			: base(description)
		{
			localized = false;
		}

		public override string Description
		{
			get
			{
				// The flag makes the lookup happen only on the first read; later reads return the
				// cached value.
				if (!localized)
				{
					localized = true;
					DescriptionValue = GrapeCity.ActiveReports.Chart.Globalization.strings.ResourceManager.GetString(base.Description);
				}
				return base.Description;
			}
		}
	}
}
