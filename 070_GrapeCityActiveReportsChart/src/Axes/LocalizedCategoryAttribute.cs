/*
 * Supplies a category attribute whose category name falls back to the chart's string resources
 * when the base lookup finds nothing.
 */
using System.ComponentModel;
using GrapeCity.ActiveReports.Chart.Globalization;

namespace GrapeCity.ActiveReports.Chart.Axes
{
	/// <exclude/>
	internal sealed class LocalizedCategoryAttribute : CategoryAttribute
	{
		public LocalizedCategoryAttribute(string category) : base(category) 
		{}

		protected override string GetLocalizedString( string value )
		{
			// The built-in lookup wins for standard category names; only when it returns null is
			// the resource table consulted.
			return ( base.GetLocalizedString(value) ?? strings.ResourceManager.GetString( value ) );
		}

	}


}
