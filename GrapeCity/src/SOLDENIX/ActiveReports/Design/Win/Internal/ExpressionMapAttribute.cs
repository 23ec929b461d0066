using System;
using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Expression Map Attribute Class.
	/// </summary>
	internal sealed class ExpressionMapAttribute : System.Attribute
	{
		/// <summary>
		/// Gets expression Map.
		/// </summary>
		public System.Collections.Generic.IDictionary<string, ExpressionInfo> Map { get; private set; }
		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="map">List of Expressions.</param>
		public ExpressionMapAttribute(IDictionary<string, ExpressionInfo> map)
		{
			// A null map is rejected at once, so Map is never null for later lookups.
			if (map == null)
			{
				throw new System.ArgumentNullException(nameof(map));
			}
			Map = map;
		}
	}
}
