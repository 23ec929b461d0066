/*
 * Kinds of value a cell holds, with Unknown as 0, the default of an unset field.
 */
namespace GrapeCity.ActiveReports.Export.Excel.DDR.Core.ExcelWrappers.OpenXml
{
    internal enum ExcelCellValueType
    {
        Unknown = 0,
        String = 1,
        SharedString = 2,
        Number = 3,
        Boolean = 4,
        Error = 5
    }
}
