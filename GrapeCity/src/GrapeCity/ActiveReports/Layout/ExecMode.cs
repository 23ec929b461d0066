using System;

namespace GrapeCity.ActiveReports.Layout
{
	/// <summary>
	/// How a layout engine is asked to process a page (written from its callers, SectionReport, Section
	/// and ReportLayoutEngine.RenderPage): Commit, ResetCommit and MarkNotReady are requests of their
	/// own, compared whole; the others are flags that combine.
	/// </summary>
	[Flags]
	internal enum ExecMode
	{
		Startup = 0,
		Render = 0x1,
		Buffer = 0x2,
		IsStartOfPage = 0x4,
		ParentDoesntWrap = 0x8,
		Commit = 0x10,
		ResetCommit = 0x20,
		MarkNotReady = 0x40
	}
}
