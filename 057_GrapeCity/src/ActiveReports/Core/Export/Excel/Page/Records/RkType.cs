// Written from its callers: BiffStringHelper.GetRkType picks the RK form that holds a number exactly
// (plain IEEE high bits, 30-bit integer, either of them times 100), or NonRk when a NUMBER record is needed.
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal enum RkType
	{
		NonRk,
		Number,
		Integer,
		Number100,
		Integer100
	}
}
