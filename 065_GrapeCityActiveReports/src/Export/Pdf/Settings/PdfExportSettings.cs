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
    /// Values start at 1, so a default(DisplayMode) of 0 matches no member.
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
    /// The value 1852 is every Allow flag combined: 4+8+16+32+256+512+1024. Flags are tested
    /// bitwise, so None (0) grants nothing.
    /// </summary>
    [Flags]
    public enum PdfPermissions
    {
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

    /// <summary>
    /// The numbering skips 0, 1, 9 and 10, and the PDF/A and PDF/UA values start at 11. The values
    /// are not ordered by specification version across the two groups.
    /// </summary>
    public enum PdfVersion
    {
        Pdf12 = 2,
        Pdf13 = 3,
        Pdf14 = 4,
        Pdf15 = 5,
        Pdf16 = 6,
        Pdf17 = 7,
        Pdf20 = 8,
        PdfA1b = 11,
        PdfA1a = 12,
        PdfA2b = 13,
        PdfA2u = 14,
        PdfA2a = 15,
        PdfA3b = 16,
        PdfA3u = 17,
        PdfA3a = 18,
        PdfUA1 = 19,
    }

    public enum VisibilityType
    {
        Invisible = 0,
        Text = 1,
        Image = 2,
        /// <summary>
        /// ImageText is 3, which equals Text | Image, although the enum is not marked as flags.
        /// </summary>
        ImageText = 3,
    }
}
