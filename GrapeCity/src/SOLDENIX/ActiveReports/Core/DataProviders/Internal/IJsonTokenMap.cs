/*
 * Offers two dictionaries, one from int to ColumnInfo and one from string to int, plus a
 * JTokenType lookup by path string.
 */
namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	using System.Collections.Generic;
	using GrapeCity.BI.Data.DataProviders.Json;

	internal interface IJsonTokenMap
	{
		IDictionary<int, ColumnInfo> ItemsById { get; }
		IDictionary<string, int> IndexByName { get; }
		JTokenType GetTokenType(string path);
	}
}
