// Written from its caller OutlineSettings.SummaryColumn: where outline summary columns sit, mapped to
// the sheet's ColSummaryRight flag (OnRight = true, OnLeft = false).
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal enum SummaryColumn
	{
		OnLeft = 0,
		OnRight = 1
	}
}
