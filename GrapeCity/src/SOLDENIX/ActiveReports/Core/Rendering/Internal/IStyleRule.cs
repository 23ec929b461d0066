/*
 * Has the same members as ISelectorRule in another order, but the two are distinct interfaces, so
 * one cannot stand in for the other.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IStyleRule : ICssRule
	{
		ICssStyleDeclaration Style { get; }
		string SelectorText { get; }
	}
}
