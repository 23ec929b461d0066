/*
 * Reads table groupings as __Grouping does under the name TableGrouping, but maps the page break
 * flags differently, using Between for end breaks.
 */
namespace GrapeCity.ActiveReports.Core.Rdl.Serializers
{
#region Imports...
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
#endregion

sealed class __TableGrouping : __Grouping
{
	public __TableGrouping(ImportManager manager)
		:
		base(manager, "TableGrouping")
	{
	}

	/// <summary>
	/// True: Start becomes StartAndEnd, anything else Between. False: StartAndEnd and Start become
	/// Start, everything else None.
	/// </summary>
	protected override void ReadPageBreakAtEnd(Grouping output, RdlXmlReader reader)
	{
		if (ReaderExtensions.Read(reader, false))
			output.PageBreak.BreakLocation = output.PageBreak.BreakLocation == BreakLocation.Start ? BreakLocation.StartAndEnd : BreakLocation.Between;
		else
			output.PageBreak.BreakLocation = output.PageBreak.BreakLocation == BreakLocation.StartAndEnd || output.PageBreak.BreakLocation == BreakLocation.Start ? BreakLocation.Start : BreakLocation.None;
	}

	/// <summary>
	/// True: End or Between becomes StartAndEnd, else Start. False: StartAndEnd becomes End, End
	/// and Between are kept, others become None.
	/// </summary>
	protected override void ReadPageBreakAtStart(Grouping output, RdlXmlReader reader)
	{
		if (ReaderExtensions.Read(reader, false))
			output.PageBreak.BreakLocation = output.PageBreak.BreakLocation == BreakLocation.End || output.PageBreak.BreakLocation == BreakLocation.Between ? 
				BreakLocation.StartAndEnd : BreakLocation.Start;
		else
			output.PageBreak.BreakLocation = output.PageBreak.BreakLocation == BreakLocation.StartAndEnd ? BreakLocation.End : output.PageBreak.BreakLocation == BreakLocation.End || output.PageBreak.BreakLocation == BreakLocation.Between ? output.PageBreak.BreakLocation : BreakLocation.None;
	}
}
}
