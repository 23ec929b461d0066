/*
 * Treats two connection infos as equal when their attribute collections have the same count and
 * each name in the first has an equal value in the second. Nested database attribute collections
 * are compared by content, recursively.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CrystalDecisions.Shared;

namespace GrapeCity.ActiveReports.Imports.Crystal.Internal
{
	internal class ConnectionInfoComparer : IEqualityComparer<ConnectionInfo>
	{
		public static readonly ConnectionInfoComparer Instance = new ConnectionInfoComparer();

		public bool Equals(ConnectionInfo x, ConnectionInfo y)
		{
			return Compare(x.Attributes.Collection, y.Attributes.Collection);
		}

		public int GetHashCode(ConnectionInfo obj)
		{
			// Every object shares one hash, so hash-based collections decide matches by Equals
			// alone.
			return 0;
		}

		private static bool Compare(NameValuePairs2 x, NameValuePairs2 y)
		{
			if (x.Count != y.Count)
			{
				return false;
			}

			foreach (NameValuePair2 nameValuePair2 in x)
			{
				var valueY = y.Lookup(nameValuePair2.Name);
				// If only the first side holds nested attributes, the comparison falls through to
				// the plain Equals check below.
				if (nameValuePair2.Value is DbConnectionAttributes dbAttsX)
				{
					if (valueY is DbConnectionAttributes dbAttsY)
					{
						if (Compare(dbAttsX.Collection, dbAttsY.Collection))
						{
							continue;
						}
						else
						{
							return false;
						}
					}
				}
				if (valueY is null || !valueY.Equals(nameValuePair2.Value))
				{
					return false;
				}
			}
			return true;
		}
	}
}
