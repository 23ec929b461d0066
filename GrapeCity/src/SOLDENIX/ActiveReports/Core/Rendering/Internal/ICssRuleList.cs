/*
 * Read-only list of rules, counted and indexed by ulong rather than int.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ICssRuleList
	{
		ulong Length { get; }
		ICssRule this[ulong index] { get; }
	}
}
