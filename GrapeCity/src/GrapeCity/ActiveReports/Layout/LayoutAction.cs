using System;

namespace GrapeCity.ActiveReports.Layout
{
	/// <summary>
	/// What the layout engine does with a section after its Format event (written from its callers:
	/// the report's default is all three; the engine tests 1 before it renders a section, 2 before
	/// it moves the layout position past the section, 4 before it moves to the next record).
	/// </summary>
	[Flags]
	public enum LayoutAction
	{
		RenderReport = 1,
		KeepLayout = 2,
		NextRecord = 4
	}
}
