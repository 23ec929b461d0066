/*
 * Removes duplicates by using default equality.
 */
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Linq helpers.
	/// </summary> 
	internal static class EnumerableExtensions2
	{
		public static T[] Uniq<T>(this IEnumerable<T> a)
		{
			// The order of the resulting array is not guaranteed to match the input.
			return new HashSet<T>(a).ToArray();
		}
	}
}
