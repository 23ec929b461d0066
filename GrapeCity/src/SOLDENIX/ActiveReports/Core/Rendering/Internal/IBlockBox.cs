/*
 * Exposes a Length width and height and its containing HtmlBox.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using GrapeCity.ActiveReports.PageReportModel;

	internal interface IBlockBox
	{
		Length Width { get; }
		Length Height { get; }
		HtmlBox ContainingBlock { get; }
	}
}
