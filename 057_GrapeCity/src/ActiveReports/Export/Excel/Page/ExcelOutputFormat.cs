namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    /// <summary>
    /// Specifies which of the supported output formats has to be provided.
    /// </summary>
    public enum ExcelOutputFormat
    {
        /// <summary>
        /// Specifes a BIFF8 Excel binary format file which supports
        /// all the features of the At.Export.Excel with the OpenXml.Transitional output.
        /// </summary>
        Biff,
        /// <summary>
        /// Specifies an Excel 2007 format OpenXml file coupled with the extensions,
        /// enabled by MSExcel 2010 version. Includes OpenXml.Transional namespace only.
        /// </summary>
        OpenXmlTransitional,
        /// <summary>
        /// Specifies an OOXML format file with the minimal standard namespace
        /// and no extensions. Includes OpenXml.Update standard namespace only.
        /// </summary>
        OpenXmlStrict
    }
}
