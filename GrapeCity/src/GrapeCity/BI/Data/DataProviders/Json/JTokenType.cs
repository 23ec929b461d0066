/*
 * Token kinds with explicit, gapped int values (1, 2, 6–10, 12, 13, 17); renumbering changes what
 * any cast int maps to.
 */
using System;
namespace GrapeCity.BI.Data.DataProviders.Json
{
	internal enum JTokenType : int
	{
		Object = 1,
		Array = 2,
		Integer = 6,
		Float = 7,
		String = 8,
		Boolean = 9,
		Null = 10,
		Date = 12,
		Datetime = 13,
		TimeSpan = 17
	}
}
