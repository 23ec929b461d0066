/*
 * Vertical alignment codes 0 to 4, plus -4142, the UndefinedValues.Undefined value.
 */
namespace GrapeCity.ActiveReports.Export.Excel.DDR.Common
{
	internal enum CellVerticalAlign
	{
		NotMapped3 = -4142,
		Top = 0,
		Center = 1,
		Bottom = 2,
		NotMapped1 = 3,
		NotMapped2 = 4
	}
}
