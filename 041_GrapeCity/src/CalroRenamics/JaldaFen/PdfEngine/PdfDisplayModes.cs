using System;

namespace CalroRenamics.JaldaFen.PdfEngine
{
	/// <summary>
	/// Written for this tree from its caller (PdfRender.WriteCatalog): the bits of the document's display mode
	/// (GrapeCity.ActiveReports.Export.Pdf.Section.DisplayMode has the same values) that choose /PageMode.
	/// </summary>
	[Flags]
	internal enum PdfDisplayModes
	{
		UseNone = 0,
		UseOutlines = 1,
		UseThumbs = 2,
		FullScreen = 4
	}
}
