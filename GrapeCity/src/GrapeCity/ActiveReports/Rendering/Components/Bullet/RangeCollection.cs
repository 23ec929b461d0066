/*
 * Builds the list of bullet chart ranges from indexed property-bag entries and holds them in a
 * typed collection. Parse first reads a count under the given prefix. For each index i it then
 * reads a bound and a fill under prefix[i]; with prefix bullet:Ranges and count 2 it reads under
 * bullet:Ranges[0] and bullet:Ranges[1].
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components.Bullet
{
	public sealed class RangeCollection : System.Collections.CollectionBase
	{
		public const string CountPropertyName = "Count";
		public const string BoundValuePropertyName = "Bound";

		public static RangeCollection Parse(IPropertyBag properties,
			string substitution)
		{
			RangeCollection collection = new RangeCollection();
			// Convert.ToInt32 turns a missing count into 0, which yields an empty collection.
			int count = Convert.ToInt32(
				   properties.GetValue(ExpressionHelper.CombinePropertyName(substitution, CountPropertyName)));
			for (int i = 0; i < count; i++)
			{
				string item = substitution + "[" + i.ToString() + "]";
				double bound = ConvertNumber.ToDouble(
					properties.GetValue(ExpressionHelper.CombinePropertyName(item, BoundValuePropertyName)));
				GrapeCity.ActiveReports.Rendering.Components.Dashboard.FillStyle fill
					= GrapeCity.ActiveReports.Rendering.Components.Dashboard.FillStyle.Parse(properties, item, null);
				collection.Add(new Range(bound, fill));
			}
			return collection;
		}

		public void Add(Range range)
		{
			List.Add(range);
		}

		public Range this[int index]
		{
			get
			{
				// Indexes outside 0 to Count-1 throw ArgumentOutOfRangeException naming the index
				// parameter.
				if (index >= 0 && index < List.Count)
					return (Range)List[index];
				else
					throw new ArgumentOutOfRangeException("index");
			}
		}
	}
}
