/*
 * Compares two value color providers by their merged palette item lists, through one shared
 * instance created in the static constructor.
 */
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	/// <exclude />
	public class _ValueColorProviderEqualityComparer : IEqualityComparer<IValueColorProvider>
	{
		public static readonly _ValueColorProviderEqualityComparer _valueColorProviderEqualityComparer;
		/// <summary>
		/// The same reference, including both null, gives true; exactly one null gives false;
		/// otherwise the palette item array comparer compares the two option lists.
		/// </summary>
		public bool _equalsWith(IValueColorProvider a, IValueColorProvider b)
		{
			if ((object)a == (object)b)
			{
				return true;
			}
			if (a != null)
			{
				if (b != null)
				{
					return _PaletteItemOptionEqualityComparer._paletteItemOptionArrayEqualityComparer._equalsWith(a._colorWithValueOptions, b._colorWithValueOptions);
				}
				else
				{
					return false;
				}
			}
			else
			{
				if (b == null)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}
		static _ValueColorProviderEqualityComparer()
		{
			_valueColorProviderEqualityComparer = new _ValueColorProviderEqualityComparer();
		}
	}
}
