namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    /// <summary>
    /// The file format of the Excel data export (<see cref="ExcelTransformationDevice"/>).
    /// </summary>
    public enum ExcelDataFileFormat
    {
        /// <summary>An Excel 2007+ workbook, a sheet for each data table.</summary>
        Xlsx,
        /// <summary>Comma separated values, a file for each data table.</summary>
        Csv
    }
}
