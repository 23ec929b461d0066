/*
 * Lists the DTD declared-content kinds: Default, CDATA, RCDATA and EMPTY.
 */
namespace GrapeCity.ActiveReports.Win.DDWord
{
	internal enum DeclaredContent
	{
		Default,
		CDATA,
		RCDATA,
		EMPTY
	}
}
