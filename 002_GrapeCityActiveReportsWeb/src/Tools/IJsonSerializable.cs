/*
 * Contract for types that can render themselves as a JSON string.
 */
namespace GrapeCity.ActiveReports.Web.Tools
{
	internal interface IJsonSerializable
	{
		string ToJson();
	}
}
