/*
 * Description attribute whose constructor text is a resource key. The key is replaced by its
 * localized string on the first read.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	/// <summary>
	/// Automatically accesses embedded localized strings.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		bool replaced;

		public LocalizedDescriptionAttribute(string description) : base(description)
		{
			replaced = false;
		}

		public override string Description
		{
			get
			{
				// Looked up only once; if the key is missing, GetString returns null and later
				// reads return null.
				if (!replaced)
				{
					replaced = true;
					DescriptionValue = GrapeCity.ActiveReports.Chart.Win.Globalization.strings.ResourceManager.GetString(base.Description);
				}
				return base.Description;
			}
		}
	}
}
