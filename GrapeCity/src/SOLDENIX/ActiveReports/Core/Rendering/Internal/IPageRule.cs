/*
 * Page rule: a CSS rule whose only added member is its Style declarations.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IPageRule : ICssRule
	{
		ICssStyleDeclaration Style { get; }
	}
}
