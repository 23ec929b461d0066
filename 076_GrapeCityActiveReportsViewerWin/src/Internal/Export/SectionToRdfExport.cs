/*
 * Saves the viewer's loaded document directly with the base class's RdfFormat and SaveOptions,
 * without going through an export filter. With no document it shows an error box, owned by the
 * viewer's window when there is one, and writes nothing.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
    internal class SectionToRdfExport : RdfExport
    {
        public SectionToRdfExport()
            : base(new RdfOptions())
        {
        }

        public override void DoExport(IExportViewer viewer, string fileName)
        {
            if (viewer.Document == null)
            {
                if (viewer.Owner != null)
                {
                    MessageBox.Show(viewer.Owner, ExportResources.ErrorDialog_DocumentIsNotAvailable, ExportResources.ErrorDialog_Caption);
                }
                else
                {
                    MessageBox.Show(ExportResources.ErrorDialog_DocumentIsNotAvailable, ExportResources.ErrorDialog_Caption);
                }

                return;
            }

            viewer.Document.Save(fileName, RdfFormat, SaveOptions);
        }
    }
}
