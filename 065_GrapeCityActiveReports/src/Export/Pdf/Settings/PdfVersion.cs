/*
 * Gives each plain PDF version and each PDF/A or PDF/UA profile a fixed integer code.
 */
namespace GrapeCity.ActiveReports.Export.Pdf.Settings
{
	/// <summary>
	/// Defines PDF version.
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
       /// <summary>
       /// The archival and accessibility profiles start at 11, after a gap following the plain
       /// versions, which end at 8.
       /// </summary>
       PdfA1b = 11,
       PdfA1a = 12,
       PdfA2b = 13,
       PdfA2u = 14,
       PdfA2a = 15,
       PdfA3b = 16,
       PdfA3u = 17,
       PdfA3a = 18,
       PdfUA1 = 19,
       PdfA4 = 20,
       PdfA4e = 21,
       PdfA4f = 22,
       PdfUA2 = 23,
    }
}
