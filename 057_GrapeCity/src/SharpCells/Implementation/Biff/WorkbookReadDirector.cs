/*
 * Reads a workbook in fixed order: the manager creates the external data stored on the context,
 * then the reader handles workbook-level data, and then the sheets.
 */
namespace GrapeCity.SharpCells.Implementation.Biff
{	
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public class WorkbookReadDirector
	{
        #region Fields
        private WorkbookReader reader;
        #endregion

        #region Construction
        public WorkbookReadDirector(WorkbookReader reader)
		{
			this.reader = reader;
		}
        #endregion

        #region Data
        public void Read(SerializationManager manager, WorkbookContext context)
        {
            context.BiffExternalData = manager.CreateBiffExternalData();
            reader.ReadWorkbook(manager, context);
            reader.ReadSheets(manager, context);
        }
        #endregion
    }
}
