/*
 * Names the stages of an asynchronous document load, listed from Start to Finish.
 */
namespace GrapeCity.ActiveReports.Core.Document
{
	internal enum AsynchronousLoadStates
	{
		Start,
		PagesGuid,
		PagesFileVersion,
		PagesCount,
		PagesFontPool,
		PagesPassword,
		PageSize,
		Page,
		TocFlag,
		TocEntry,
		Finish,
	};
}
