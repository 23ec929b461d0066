/*
 * A CSS rule carrying a selector text and the style declaration it applies.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface ISelectorRule : ICssRule
	{
		string SelectorText { get; }
		ICssStyleDeclaration Style { get; }
	}
}
