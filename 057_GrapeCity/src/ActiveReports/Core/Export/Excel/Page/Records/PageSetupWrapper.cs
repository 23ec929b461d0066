/*
 * Forwards a worksheet's print and page-layout settings (margins, header and footer text, scaling,
 * paper, orientation, print area and print options) to the wrapped PageSetup. No value is
 * converted or checked, so whatever the caller sets is exactly what the underlying setup stores.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records{
[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
class PageSetupWrapper
{
/// <summary>
/// The wrapped setup; every member reads and writes it directly, so changes show at once through
/// any other reference to it.
/// </summary>
PageSetup pageSetup;
internal PageSetupWrapper(PageSetup setup)
{
pageSetup=setup;
}
public bool BlackAndWhite
{
get
{
return pageSetup.BlackAndWhite;
}
set
{
pageSetup.BlackAndWhite=value;
}
}
public double BottomMargin
{
// Margins are doubles passed through as given; no unit conversion happens here.
get
{
return pageSetup.BottomMargin;
}
set
{
pageSetup.BottomMargin=value;
}
}
public string CenterFooter
{
// Header and footer text for the left, center and right sections is stored as given, with no
// parsing of its contents.
get
{
return pageSetup.CenterFooter;
}
set
{
pageSetup.CenterFooter=value;
}
}
public string CenterHeader
{
get
{
return pageSetup.CenterHeader;
}
set
{
pageSetup.CenterHeader=value;
}
}
public bool CenterHorizontally
{
get
{
return pageSetup.CenterHorizontally;
}
set
{
pageSetup.CenterHorizontally=value;
}
}
public bool CenterVertically
{
get
{
return pageSetup.CenterVertically;
}
set
{
pageSetup.CenterVertically=value;
}
}
public bool Draft
{
get
{
return pageSetup.Draft;
}
set
{
pageSetup.Draft=value;
}
}
/// <summary>
/// Page numbering, fit-to-pages counts, print quality and zoom are plain ints forwarded without
/// range checks.
/// </summary>
public int FirstPageNumber
{
get
{
return pageSetup.FirstPageNumber;
}
set
{
pageSetup.FirstPageNumber=value;
}
}
public int FitToPagesTall
{
get
{
return pageSetup.FitToPagesTall;
}
set
{
pageSetup.FitToPagesTall=value;
}
}
public int FitToPagesWide
{
get
{
return pageSetup.FitToPagesWide;
}
set
{
pageSetup.FitToPagesWide=value;
}
}
public double FooterMargin
{
get
{
return pageSetup.FooterMargin;
}
set
{
pageSetup.FooterMargin=value;
}
}
public double HeaderMargin
{
get
{
return pageSetup.HeaderMargin;
}
set
{
pageSetup.HeaderMargin=value;
}
}
public string LeftFooter
{
get
{
return pageSetup.LeftFooter;
}
set
{
pageSetup.LeftFooter=value;
}
}
public string LeftHeader
{
get
{
return pageSetup.LeftHeader;
}
set
{
pageSetup.LeftHeader=value;
}
}
public double LeftMargin
{
get
{
return pageSetup.LeftMargin;
}
set
{
pageSetup.LeftMargin=value;
}
}
/// <summary>
/// Exposed internally under a different name from the setup's Order member.
/// </summary>
internal global::GrapeCity.SharpCells.Order PageOrder
{
get
{
return pageSetup.Order;
}
set
{
pageSetup.Order=value;
}
}
public global::GrapeCity.SharpCells.PageOrientation PageOrientation
{
get
{
return pageSetup.PageOrientation;
}
set
{
pageSetup.PageOrientation=value;
}
}
public global::GrapeCity.SharpCells.PaperSize PaperSize
{
get
{
return pageSetup.PaperSize;
}
set
{
pageSetup.PaperSize=value;
}
}
/// <summary>
/// The print area is a string and is not parsed or validated here.
/// </summary>
public string PrintArea
{
get
{
return pageSetup.PrintArea;
}
set
{
pageSetup.PrintArea=value;
}
}
/// <summary>
/// Internal; comment placement is forwarded as a PrintLocation value.
/// </summary>
internal global::GrapeCity.SharpCells.PrintLocation PrintComments
{
get
{
return pageSetup.PrintComments;
}
set
{
pageSetup.PrintComments=value;
}
}
/// <summary>
/// Internal, and maps onto the setup's PrintError member.
/// </summary>
internal global::GrapeCity.SharpCells.PrintError PrintErrors
{
get
{
return pageSetup.PrintError;
}
set
{
pageSetup.PrintError=value;
}
}
public bool PrintGridlines
{
get
{
return pageSetup.PrintGridlines;
}
set
{
pageSetup.PrintGridlines=value;
}
}
public bool PrintHeadings
{
get
{
return pageSetup.PrintHeadings;
}
set
{
pageSetup.PrintHeadings=value;
}
}
public bool PrintNotes
{
get
{
return pageSetup.PrintNotes;
}
set
{
pageSetup.PrintNotes=value;
}
}
public int PrintQuality
{
get
{
return pageSetup.PrintQuality;
}
set
{
pageSetup.PrintQuality=value;
}
}
public string RightFooter
{
get
{
return pageSetup.RightFooter;
}
set
{
pageSetup.RightFooter=value;
}
}
public string RightHeader
{
get
{
return pageSetup.RightHeader;
}
set
{
pageSetup.RightHeader=value;
}
}
public double RightMargin
{
get
{
return pageSetup.RightMargin;
}
set
{
pageSetup.RightMargin=value;
}
}
public double TopMargin
{
get
{
return pageSetup.TopMargin;
}
set
{
pageSetup.TopMargin=value;
}
}
public int Zoom
{
get
{
return pageSetup.Zoom;
}
set
{
pageSetup.Zoom=value;
}
}
}
}
