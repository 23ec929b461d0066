/*
 * Wraps an array of evaluated values as a dictionary key, with element-wise equality and a hash
 * that agrees with it.
 */
using System;
using System.Linq;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ScopeKey : IEquatable<ScopeKey>
	{
		public ScopeKey(params object[] values)
		{
			this.values = values;
		}

		public bool Equals(ScopeKey other)
		{
			if (other == null)
			{
				return false;
			}
			if (this == other)
			{
				return true;
			}
			if (other.GetType() != base.GetType())
			{
				return false;
			}
			if (values == other.values)
			{
				return true;
			}
			if (values.Length != other.values.Length)
			{
				return false;
			}
			// Order and runtime type both matter: the keys ("A", 1) and ("A", 1L) differ, because
			// object.Equals treats an int and a long as unequal.
			return !values.Where((object o, int i) => !object.Equals(o, other.values[i])).Any<object>();
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as ScopeKey);
		}

		public override int GetHashCode()
		{
			if (values == null || values.Length == 0)
			{
				return 0;
			}
			Func<object, int> func = (object value) => (value != null) ? value.GetHashCode() : 0;
			if (values.Length == 1)
			{
				return func(values[0]);
			}
			// Keys with several values mix element hashes in the FNV manner, using the standard
			// 32-bit offset basis and prime. Equal arrays therefore hash alike, while reordering
			// the same values usually changes the hash. Null elements count as 0.
			uint num = 2166136261U;
			for (int i = 0; i < values.Length; i++)
			{
				num = (num * 16777619U ^ (uint)func(values[i]));
			}
			return (int)num;
		}

		private readonly object[] values;
	}
}
