/*
 * Exposes the list of style sheets it holds.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal interface IStyleSheetHolder
	{
		IStyleSheetList StyleSheets { get; }
	}
}
