/*
 * Carries a paper size as a name, a width and height in hundredths of an inch, and a paper kind,
 * and converts to and from the designer's DesignPaperSize.
 */
using System;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal class PaperSizeInfo
{
    /// <summary>
    /// Stores the values as given, with no range or null checks.
    /// </summary>
    public PaperSizeInfo(string paperName, decimal width, decimal height, Printing.PaperKind paperKind)
    {
        PaperName = paperName;
        Width = width;
        Height = height;
        PaperKind = paperKind;
    }

    public string PaperName { get; }
    public decimal Width { get; }
    public decimal Height { get; }
    public Printing.PaperKind PaperKind { get; }

    /// <summary>
    /// Inches are scaled by 100, so an 8.5-inch width is stored as 850. ToDesignPaperSize divides
    /// by 100 and restores 8.5 inches.
    /// </summary>
    public static PaperSizeInfo FromPaperSize(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignPaperSize paperSize) =>
        new PaperSizeInfo(
            paperSize.Name,
            (decimal)(paperSize.Width.ToInches() * 100),
            (decimal)(paperSize.Height.ToInches() * 100),
            paperSize.PaperKind);

    public GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignPaperSize ToDesignPaperSize() =>
        new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DesignPaperSize(
            PaperName,
            new PageReportModel.Length((double)Convert.ToDouble(Width) / 100, PageReportModel.Length.Unit.Inches),
            new PageReportModel.Length((double)Convert.ToDouble(Height) / 100, PageReportModel.Length.Unit.Inches),
            PaperKind);
}
