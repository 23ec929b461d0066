/*
 * Names the stages of an asynchronous document load, numbered 0 (Start) to 10 (Finish).
 */
namespace GrapeCity.ActiveReports.Core.Document
{
	internal enum AsynchronousLoadStates
	{
		Start = 0,
		PagesGuid = 1,
		PagesFileVersion = 2,
		PagesCount = 3,
		PagesFontPool = 4,
		PagesPassword = 5,
		PageSize = 6,
		Page = 7,
		TocFlag = 8,
		TocEntry = 9,
		Finish = 10
	}
}
