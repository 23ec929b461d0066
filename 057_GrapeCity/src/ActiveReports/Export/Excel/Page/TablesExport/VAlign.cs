namespace GrapeCity.ActiveReports.Export.Excel.Page.TablesExport
{
    /// <summary>
    /// Specifies the vertical alignment of text, or other content, within a cell.
    /// </summary>
    internal enum VAlign
    {
        /// <summary>
        /// Top alignment. Text, or other content, is aligned relative to the top edge of the cell.
        /// </summary>
        Top,

        /// <summary>
        /// Center alignment. Text, or other content, is aligned relative to the center (vertically) of the cell.
        /// </summary>
        Center,

        /// <summary>
        /// Bottom alignment. Text, or other content, is aligned relative to the bottom edge of the cell.
        /// </summary>
        Bottom
    }
}
