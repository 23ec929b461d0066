namespace GrapeCity.ActiveReports.Export.Excel.Page.TablesExport
{
    /// <summary>
    /// Specifies the horizontal alignment of text or other content within a cell, relative to the cell boundaries.
    /// </summary>
    internal enum HAlign
    {
        /// <summary>
        /// General alignment. Text is aligned according to its data-type: Left-aligned for strings, right-aligned for numeric data and date types, and so forth.
        /// </summary>
        General,

        /// <summary>
        /// Left alignment. Text or other content is aligned relative to the left edge of the cell.
        /// </summary>
        Left,

        /// <summary>
        /// Center alignment. Text or other content is aligned relative to the center of the cell.
        /// </summary>
        Center,

        /// <summary>
        /// Right alignment. Text or other content is aligned relative to the right edge of the cell.
        /// </summary>
        Right,

        /// <summary>
        /// Justified alignment. Text is aligned relative to the left and right edges of the cell. Multiple lines of text are wrapped within the cell (so that each line does not exceed the width of the cell)
        /// and aligned along the left and right edges of the cell. The last line of text is aligned along the left edge of the cell only.
        /// </summary>
        Justify,

        /// <summary>
        /// Distributed alignement. Text is aligned relative to the left and right edges of the cell. Indentation is added to the left and right edges of the cell. Multiple lines of text are wrapped within the cell 
        /// (so that each line does not exceed the width of the cell) and aligned along the left and right edges of the cell. The last line of text is aligned along the left edge of the cell only.        
        /// </summary>
        Distributed
    }
}
