/*
 * Declares an attribute with no data that can be applied only to properties.
 */
using System;
using System.Linq.Expressions;


namespace GrapeCity.ActiveReports.Chart.Axes
{
	[AttributeUsage(AttributeTargets.Property)]
	internal sealed class PropertyMarkerAttribute : Attribute
	{
		public PropertyMarkerAttribute()
		{
		}
	}
}
