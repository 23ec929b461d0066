// Written from its caller OutlineSettings.SummaryRow: where outline summary rows sit, mapped to the
// sheet's RowSummaryBelow flag (Below = true, Above = false).
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal enum SummaryRow
	{
		Above = 0,
		Below = 1
	}
}
