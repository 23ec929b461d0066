using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Enum Value Map Attribute Class.
	/// </summary>
	internal sealed class EnumValueMapAttribute : System.Attribute
	{
		/// <summary>
		/// Gets dictionary Map.
		/// </summary>
		public IDictionary<string, object> Map { get; private set; }
		/// <summary>
		/// Class constructor.
		/// </summary>
		/// <param name="map">List of values.</param>
		public EnumValueMapAttribute(IDictionary<string, object> map)
		{
			// The map is kept as given, and a null map is not rejected here.
			Map = map;
		}
	}
}
