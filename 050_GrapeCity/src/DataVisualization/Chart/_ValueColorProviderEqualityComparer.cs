/*
 * Compares value color providers by content: null equals only null, the same instance is always
 * equal, and otherwise their merged palette item lists go to the palette item array comparer. The
 * static constructor creates a single shared instance.
 */
namespace GrapeCity.DataVisualization.Chart
{
	using GrapeCity.DataVisualization.Options;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;

	public class _ValueColorProviderEqualityComparer : IEqualityComparer<IValueColorProvider>
	{
		public static readonly _ValueColorProviderEqualityComparer _valueColorProviderEqualityComparer;
		public bool _equalsWith(IValueColorProvider a, IValueColorProvider b)
		{
			if (a is null)
			{
				return b is null;
			}
			else if (b is null)
			{
				return false;
			}

			if (object.ReferenceEquals(a, b))
			{
				return true;
			}

			return _PaletteItemOptionEqualityComparer._paletteItemOptionArrayEqualityComparer._equalsWith(a._colorWithValueOptions, b._colorWithValueOptions);
		}

		static _ValueColorProviderEqualityComparer()
		{
			_valueColorProviderEqualityComparer = new _ValueColorProviderEqualityComparer();
		}
	}
}
