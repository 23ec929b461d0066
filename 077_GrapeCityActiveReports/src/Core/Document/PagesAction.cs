/*
 * Names the kinds of change made to a page collection: add, insert, remove and clear.
 */
namespace GrapeCity.ActiveReports.Core.Document
{
	internal enum PagesAction
	{
		Add,
		Insert,
		Remove,
		Clear,
	}
}
