/*
 * Returns the first alias of the form name plus N, counting up from 1, that no table uses
 * case-insensitively; for example, with "Orders1" taken it returns "Orders2".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.QueryDesigner.Expressions
{
	internal static class TableAliasExtensions
	{
		public static string GetTableAlias(this IList<TableReference> tables, string name)
		{
			var index = 1;
			var alias = name + index;
			while (tables.Any(t => string.Equals(t.Alias, alias, StringComparison.InvariantCultureIgnoreCase)))
				alias = name + ++index;
			return alias;
		}
	}
}
