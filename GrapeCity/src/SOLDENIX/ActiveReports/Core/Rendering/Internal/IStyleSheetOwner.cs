/*
 * Exposes the style sheet it owns through Sheet.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IStyleSheetOwner
	{
		IStyleSheet Sheet { get; }
	}
}
