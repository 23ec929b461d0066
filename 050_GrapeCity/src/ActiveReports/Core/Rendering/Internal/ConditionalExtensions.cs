/*
 * Applies a sequence transformation only when a flag is true, otherwise returning the sequence
 * unchanged.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ConditionalExtensions
	{
		public static IEnumerable<T> ApplyIf<T>(this IEnumerable<T> source, bool condition, Func<IEnumerable<T>, IEnumerable<T>> action)
		{
			// When false, action is never called, so a null action is tolerated.
			if (!condition)
				return source;
			return action(source);
		}
	}
}
