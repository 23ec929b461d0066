/*
 * A category attribute whose argument is a resource key; the category name shown is that key's
 * text in the PDF export resources for the current UI culture.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Export.Pdf.Localization;

namespace GrapeCity.ActiveReports.Export.Pdf.Internal
{
	[AttributeUsage(AttributeTargets.All)]
	internal sealed class CategoryKeyAttribute : CategoryAttribute
	{
		public CategoryKeyAttribute(string category) : base(category)
		{
		}

		protected override string GetLocalizedString(string value)
		{
			return Localization.Resources.ResourceManager.GetString(value);
		}
	}
}
