/*
 * Saves the viewer's loaded section document straight to the chosen file as RDF, using the format
 * and save options from the base class.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Viewer.Win.Internal.Export;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
#pragma warning disable 1591
	internal class SectionToRdfExport : RdfExport
	{
		public SectionToRdfExport() : base(new RdfOptions())
		{
		}

		public override void DoExport(IExportViewer viewer, string fileName)
		{
			// With no document, shows an error message, owned by the viewer's Owner window when
			// there is one, and returns without creating a file.
			if (viewer.Document == null)
			{
				if (viewer.Owner != null)
					MessageBox.Show(viewer.Owner, ExportResources.GetResource("ErrorDialog_DocumentIsNotAvailable"), ExportResources.GetResource("ErrorDialog_Caption"));
				else
					MessageBox.Show(ExportResources.GetResource("ErrorDialog_DocumentIsNotAvailable"), ExportResources.GetResource("ErrorDialog_Caption"));
				return;
			}
			viewer.Document.Save(fileName, RdfFormat, SaveOptions);
		}
	}
#pragma warning restore 1591
}
