namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    /// <summary>
    /// Specifies an Excel file extension
    /// </summary>
    public enum FileFormat
    {
        /// <summary>
        /// Specifies an excel file with the standard extension
        /// prior to MS Office 2007 version.
        /// </summary>
        Xls,
        /// <summary>
        /// Specifies an Excel file with the standard extension
        /// for MS Office 2007 version and later.
        /// </summary>
        Xlsx
    }
}
