/*
 * Lists three viewer types; the members take default values zero through two.
 */
namespace GrapeCity.ActiveReports.Web
{
	public enum ViewerType
	{
		HtmlViewer,
		RawHtml,
		AcrobatReader
	}
}
