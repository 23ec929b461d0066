/*
 * Equality comparer that treats two values as equal only when they are the same instance, while
 * hashing with the type's own GetHashCode.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Rendering.Tools
{
	[Obsolete("Will be made internal. Must not be used.")]
	public sealed class ObjectRefComparer<T> : IEqualityComparer<T> where T : class
	{
		#region IEqualityComparer<T> Members

		public bool Equals(T x, T y)
		{
			return Object.ReferenceEquals(x, y);
		}

		public int GetHashCode(T obj)
		{
			return obj.GetHashCode();
		}

		#endregion
	}
}
