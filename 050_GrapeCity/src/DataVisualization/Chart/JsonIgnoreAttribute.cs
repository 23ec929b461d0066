/*
 * Marker attribute for properties, allowed once per property and not inherited.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
	public class JsonIgnoreAttribute : Attribute
	{
	}
}
