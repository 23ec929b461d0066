/*
 * A read-only bundle of what a print job uses: the printer, the print options and the document
 * model. Each type is reached by its fully qualified name.
 */
using System.ComponentModel;
using System.Drawing.Printing;
using GrapeCity.ActiveReports.Document;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal interface IPrintContext
	{
		GrapeCity.ActiveReports.Win.Printing.Printer Printer { get; }
		GrapeCity.ActiveReports.Printing.PrintOptions PrintOptions { get; }
		GrapeCity.Viewer.Common.Model.DocumentModel DocumentModel { get; }
	}
}
