/*
 * Swaps a description key for its text from the chart's string resources on first read, keeping
 * the key itself when no entry matches; the static constructor runs the resource injection first.
 */
using System;
using System.Text;
using GrapeCity.ActiveReports.Viewer.Wpf.Internal;

namespace GrapeCity.ActiveReports.Chart.Attributes
{
	[AttributeUsage(AttributeTargets.All)]
	internal class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
	{
		bool replaced;

		static LocalizedDescriptionAttribute()
		{
			ResourceInjector.InjectTo(typeof(GrapeCity.ActiveReports.Chart.Globalization.strings));
		}

		public LocalizedDescriptionAttribute(string description) : base(description)
		{
			replaced = false;
		}

		public override string Description
		{
			get
			{
				if (!replaced)
				{
					// Set before the lookup, so each instance looks its key up at most once.
					replaced = true;
					DescriptionValue = GrapeCity.ActiveReports.Chart.Globalization.strings.ResourceManager.GetString(base.Description) ?? base.Description;
				}
				return base.Description;
			}
		}
	}
}
