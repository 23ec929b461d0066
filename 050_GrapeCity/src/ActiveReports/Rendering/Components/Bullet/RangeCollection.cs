using System;
using GrapeCity.ActiveReports.Rendering.Components.Dashboard;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Rendering.Components.Bullet
{
	/// <summary>
	/// A strongly typed collection of  <see cref="Range"></see> Object.
	/// </summary>
	public sealed class RangeCollection : System.Collections.CollectionBase
	{
		/// <summary>
		/// Define the property name of the Count
		/// </summary>
		public const string CountPropertyName = "Count";
		/// <summary>
		/// Define the property name of the BoundValue
		/// </summary>
		public const string BoundValuePropertyName = "Bound";

		/// <summary>
		/// Parse <see cref="RangeCollection"/> from property bag.
		/// </summary>
		/// <param name="properties">The property bag for RangeCollection.</param>
		/// <param name="substitution">The name substitution for RangeCollection.</param>
		/// <returns>The RangeCollection object.</returns>
		public static RangeCollection Parse(IPropertyBag properties, string substitution)
		{
			var ranges = new RangeCollection();
			// A missing count converts to zero, giving an empty collection.
			int count = Convert.ToInt32(properties.GetValue(Core.Rendering.Internal.PropertyBagExtensions.CombinePropertyName(substitution, CountPropertyName)));
			for (int i = 0; i < count; i++)
			{
				// For example, substitution "bullet:Ranges" and i = 2 give the prefix
				// "bullet:Ranges[2]".
				string index = substitution + "[" + i.ToString() + "]";
				double bound = ConvertNumber.ToDouble(properties.GetValue(Core.Rendering.Internal.PropertyBagExtensions.CombinePropertyName(index, BoundValuePropertyName)));
				// A null default is passed here, so a range whose fill does not parse to a style
				// makes the Range constructor throw.
				FillStyle backdrop = FillStyle.Parse(properties, index, null);
				ranges.Add(new Range(bound, backdrop));
			}
			return ranges;
		}

		/// <summary>
		/// Add a range to the collection
		/// </summary>
		/// <param name="range">A range object to add to collection,</param>
		public void Add(Range range)
		{
			List.Add(range);
		}

		/// <summary>
		/// Get a range at a specified index in the collection.
		/// </summary>
		/// <value>A specified <see cref="Range"></see> at position.</value>
		public Range this[int index]
		{
			get
			{
				// Checks explicitly so a bad index raises ArgumentOutOfRangeException naming
				// "index".
				if (index < 0 || index >= List.Count)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				return (Range)List[index];
			}
		}
	}
}
