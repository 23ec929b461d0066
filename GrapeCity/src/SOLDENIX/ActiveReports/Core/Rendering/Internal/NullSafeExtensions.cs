/*
 * Null guards: the first helper gives default(TR) for a null reference, and the second gives an
 * empty sequence whenever the value equals its type's default, such as zero.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class NullSafeExtensions
	{
		public static TR IfNotNull<T, TR>(this T t, Func<T, TR> func) where T : class
		{
			return t == null ? default(TR) : func(t);
		}

		public static IEnumerable<TR> IfNotNull<T, TR>(this T t, Func<T, IEnumerable<TR>> func)
		{
			return object.Equals(t, default(T)) ? Enumerable.Empty<TR>() : func(t);
		}
	}
}
