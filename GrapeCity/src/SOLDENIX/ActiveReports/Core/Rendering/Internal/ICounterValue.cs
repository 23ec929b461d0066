/*
 * Read-only counter identifier, list style and separator strings, as in a CSS counter value.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ICounterValue
	{
		string Separator { get; }
		string ListStyle { get; }
		string Identifier { get; }
	}
}
