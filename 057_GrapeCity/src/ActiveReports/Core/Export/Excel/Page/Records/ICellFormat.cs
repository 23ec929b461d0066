using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    /// <summary>
    /// Complete formatting record for a cell: font, number format, alignment, borders, fill and
    /// protection.
    /// </summary>
    internal interface ICellFormat
    {
        /// <summary>
        /// Gets a set of bits that
        /// indicate, whether the style is in use
        /// with its "real" line in the workbook
        /// </summary>
        GrapeCity.SharpCells.Implementation.XfUsedAttrib UsedAttrib { get; }

        /// <summary>
        /// The font used for text in cells using this format.
        /// </summary>
        IFontFormat Font { get; }

        /// <summary>
        /// Gets or sets the number format associated with the format.
        /// </summary>
        NumberFormatItem NumberFormat { get; set; }

        /// <summary>
        /// Locked and hidden.
        /// </summary>
        GrapeCity.SharpCells.Implementation.XfTypeProtection Protection { get; }

        /// <summary>
        /// Gets or sets the reading order of cell content.
        /// </summary>
        GrapeCity.SharpCells.ReadingOrder ReadingOrder { get; set; }

        /// <summary>
        /// Specifies the horizontal alignment of cell content.
        /// </summary>
        GrapeCity.SharpCells.HAlign HAlign { get; set; }

        /// <summary>
        /// Indicates whether the cell displays word wrapping.
        /// </summary>
        bool WrapText { get; }

        /// <summary>
        /// Specifies the vertical alignment of cell content.
        /// </summary>
        GrapeCity.SharpCells.VAlign VAlign { get; set; }

        /// <summary>
        /// Rotation of the text within the cell.
        /// </summary>
        int Orientation { get; set; }
        bool JustLast { get; set; }
        int Indent { get; set; }
        bool ShrinkToFit { get; set; }
        /// <summary>
        /// Marks the cell as part of a merged area.
        /// </summary>
        bool MergeCells { get; set; }

        /// <summary>
        /// Borders are reached through the returned object; the reference itself cannot be
        /// replaced.
        /// </summary>
        IBorders Borders { get; }

        /// <summary>
        /// Fill is reached through the returned object; the reference itself cannot be replaced.
        /// </summary>
        IInteriorFormat Interior { get; }

        /// <summary>
        /// Gets a Boolean value that indicates whether the
        /// CellStyle instance is a predefined style.
        /// </summary>
        bool IsStyle { get; }

        /// <summary>
        /// Gets the index of the format.
        /// </summary>
        int Index { get; }
    }
}
