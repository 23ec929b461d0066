/*
 * Query operators numbered explicitly 0 to 12; None is 0, so an unset field or
 * default(QueryOperator) reads as None.
 */
namespace GrapeCity.BI.Data.DataProviders.Json.JsonPath
{
	internal enum QueryOperator
	{
		None = 0,
		Equals = 1,
		NotEquals = 2,
		Exists = 3,
		LessThan = 4,
		LessThanOrEquals = 5,
		GreaterThan = 6,
		GreaterThanOrEquals = 7,
		And = 8,
		Or = 9,
		RegexEquals = 10,
		StrictEquals = 11,
		StrictNotEquals = 12
	}
}
