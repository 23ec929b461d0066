/*
 * Declares JSON field metadata keyed by integer index, a string-to-index map, and a lookup of the
 * JSON token type for an expression.
 */
using System.Collections.Generic;
using GrapeCity.BI.Data.DataProviders.Json;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	internal interface IFieldInfoProvider
	{
		IDictionary<int, JsonFieldInfo> FieldsInfo { get; }

		IDictionary<string, int> FieldsIndexes { get; }

		JTokenType DetermineFieldType(string expression);
	}
}
