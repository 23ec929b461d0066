/*
 * Gives page data items two internal kinds: Text and Image.
 */
namespace GrapeCity.ActiveReports.Viewer.Common.Rdlx
{
	internal enum PageDataItemTypes
	{
		Text,
		Image
	}
}
