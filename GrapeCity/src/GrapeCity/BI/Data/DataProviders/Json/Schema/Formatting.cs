/*
 * Two output modes: None is 0 and the default, and Indented follows as 1.
 */
namespace GrapeCity.BI.Data.DataProviders.Json.Schema
{
	public enum Formatting
	{
		None = 0,
		Indented
	}
}
