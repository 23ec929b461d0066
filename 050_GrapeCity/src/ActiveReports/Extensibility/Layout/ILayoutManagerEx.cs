/*
 * Adds an overflow-layout flag and a rollback that takes a report item predicate; hidden from
 * editors and marked obsolete.
 */
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Extensibility.Layout
{
	[EditorBrowsable(EditorBrowsableState.Never), Obsolete("This is not used anywhere, and should be removed")]
	public interface ILayoutManagerEx : ILayoutManager
	{
		bool IsOverflowLayout { get; set; }

		bool ConditionalRollback(Func<IReportItem, bool> condition);
	}
}
