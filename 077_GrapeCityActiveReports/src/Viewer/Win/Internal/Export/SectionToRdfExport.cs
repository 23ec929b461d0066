/*
 * Saves the document already loaded in the viewer straight to RDF in the chosen format. With no
 * document it shows an error box, owned by viewer.Owner when one exists, and writes nothing.
 */
using GrapeCity.ActiveReports.Viewer.Win.Internal.Export;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	internal class SectionToRdfExport : RdfExport
	{
		public SectionToRdfExport() : base(new RdfOptions())
		{ }

		public override void DoExport(IExportViewer viewer, string fileName)
		{
			if (viewer.Document == null)
			{
				if (viewer.Owner != null)
					System.Windows.Forms.MessageBox.Show(viewer.Owner, ExportResources.GetResource("ErrorDialog_DocumentIsNotAvailable"), ExportResources.GetResource("ErrorDialog_Caption"));
				else
					System.Windows.Forms.MessageBox.Show(ExportResources.GetResource("ErrorDialog_DocumentIsNotAvailable"), ExportResources.GetResource("ErrorDialog_Caption"));
				return;
			}
			viewer.Document.Save(fileName, RdfFormat, SaveOptions);
		}
	}
}
