/*
 * Public option enums for PDF export covering alignment, certification, viewer display, duplex,
 * font embedding, page scaling, permissions and visibility, all with explicit values.
 */
using System;

namespace GrapeCity.ActiveReports.Export.Pdf.Settings
{
    public enum Alignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }

    public enum CertificationLevel
    {
        NotCertified = 0,
        NoChangesAllowed = 1,
        FormFilling = 2,
        FormFillingAnnotations = 3,
    }

    /// <summary>
    /// Numbering starts at 1, so default(DisplayMode) is 0 and matches no member.
    /// </summary>
    public enum DisplayMode
    {
        None = 1,
        Outlines = 2,
        Thumbs = 3,
        FullScreen = 4,
    }

    public enum DuplexMode
    {
        Simplex = 0,
        DuplexFlipLongEdge = 1,
        DuplexFlipShortEdge = 2,
        /// <summary> No duplex preference is written. </summary>
        Undefined = -1,
    }

    public enum FontEmbedding
    {
        Partial = 0,
        All = 1,
        None = 2,
    }

    public enum PageScaling
    {
        Default = 0,
        None = 1,
    }

    /// <summary>
    /// Flags, so members combine with bitwise OR; None clears every permission.
    /// </summary>
    [Flags]
    public enum PdfPermissions
    {
        /// <summary>
        /// Default equals the sum of every Allow flag: 4+8+16+32+256+512+1024 = 1852.
        /// </summary>
        Default = 1852,
        None = 0,
        AllowPrint = 4,
        AllowModifyContents = 8,
        AllowCopy = 16,
        AllowModifyAnnotations = 32,
        AllowFillIn = 256,
        AllowAccessibleReaders = 512,
        AllowAssembly = 1024,
    }

    public enum VisibilityType
    {
        Invisible = 0,
        Text = 1,
        Image = 2,
        ImageText = 3,
    }
}
