/*
 * Loads a workbook through a WorkbookLoaderBase: it sets the external link table, reads the
 * workbook-level records, then reads the sheets.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal class WorkbookReader
  {
    private WorkbookLoaderBase loader;

    public WorkbookReader(WorkbookLoaderBase reader) => this.loader = reader;

    public void Read(RecordManager manager, WorkbookContext context)
    {
      // ExternalData cannot be assigned through a proxy, so context must own its state.
      context.ExternalData = manager.CreateExternalBookWriter();
      this.loader.ReadWorkbook(manager, context);
      this.loader.ReadSheets(manager, context);
    }
  }
}
