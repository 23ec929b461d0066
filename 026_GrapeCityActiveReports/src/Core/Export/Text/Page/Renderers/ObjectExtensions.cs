/*
 * Null-guard helpers that call the getter only when the value differs from its type's default,
 * else return a default or fallback.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
	internal static class ObjectExtensions
	{
		public static TR IfNotNull<TI, TR>(this TI i, Func<TI, TR> getter)
		{
			// For value types the default counts as null, so an int 0 yields default(TR).
			return !object.Equals((object)i, (object)default(TI)) ? getter(i) : default(TR);
		}

		public static TR IfNotNull<TI, TR>(this TI i, Func<TI, TR> getter, TR fallbackValue)
		{
			return !object.Equals((object)i, (object)default(TI)) ? getter(i) : fallbackValue;
		}
	}
}
