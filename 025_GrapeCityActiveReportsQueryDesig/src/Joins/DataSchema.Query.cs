using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.QueryDesigner.Joins;

/// <summary>
/// Numbers aliases from 1 and compares them ignoring case, so with "T1" and "t2" taken the prefix
/// "T" gives "T3".
/// </summary>
internal static class TableAliasExtensions
{
	/// <summary>Returns unique alias for the specified tables.</summary>
	/// <param name="tables">Table references.</param>
	/// <param name="alias">Prefix for new alias.</param>
	/// <returns>New unique alias incrementing int numeration.</returns>
	public static string GetTableAlias(this IList<TableReference> tables, string alias)
	{
		int index = 1;
		string result = alias + index;
		while (tables.Any(t => string.Equals(t.Alias, result, StringComparison.InvariantCultureIgnoreCase)))
			result = alias + ++index;
		return result;
	}
}
