/*
 * Exposes a CSS style declaration through Style.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IStyled
	{
		ICssStyleDeclaration Style { get; }
	}
}
