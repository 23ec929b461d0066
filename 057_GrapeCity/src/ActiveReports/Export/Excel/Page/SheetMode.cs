namespace GrapeCity.ActiveReports.Export.Excel.Page
{
    /// <summary>
    /// Sheet mode option. Allows to arrange the report to a single continuous sheet or to rely on the paged report layout
    /// </summary>
    public enum SheetMode
    {
        /// <summary>
        /// All the report is split to one continuous sheet per worksheet
        /// </summary>
        SingleSheet,

        /// <summary>
        /// Split report keeping table sections on the same sheet.
        /// In case content fits the page size, this option works
        /// exactly like the previous one.
        /// </summary>
        SectionPerSheet,

        /// <summary>
        /// Page-wise splitter. Allows to mimic the print layout
        /// </summary>
        PagePerSheet
    }
}
