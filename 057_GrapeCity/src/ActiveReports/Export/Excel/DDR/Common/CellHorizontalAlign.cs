/*
 * Horizontal alignment codes 0 to 7; the first member uses -4142, the value
 * UndefinedValues.Undefined holds.
 */
namespace GrapeCity.ActiveReports.Export.Excel.DDR.Common
{
	internal enum CellHorizontalAlign
	{
		NotMapped1 = -4142,
		General = 0,
		Left = 1,
		Center = 2,
		Right = 3,
		NotMapped2 = 4,
		Justify = 5,
		NotMapped4 = 6,
		Distributed = 7
	}
}
