using System;
using System.Collections.Generic;

namespace GrapeCity.Data.DataEngine.Functions2
{
	/// <summary>
	/// The cached selectors with which FunctionLookup flattens sequences of T. Written from its
	/// callers, under the names they use.
	/// </summary>
	internal static class EnumerableSelectors<T>
	{
		public static Func<IEnumerable<T>, IEnumerable<T>> IdentitySequence;

		public static Func<IEnumerable<T>, T, T> SecondArgumentSelector;
	}
}
