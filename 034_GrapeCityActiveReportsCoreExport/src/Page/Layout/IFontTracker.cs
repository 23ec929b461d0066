/*
 * Declares a single callback through which layout code reports each FontInfo it uses.
 */
namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using GrapeCity.ActiveReports.Drawing;

	internal interface IFontTracker
	{
		void TrackFont(FontInfo fontInfo);
	}
}
