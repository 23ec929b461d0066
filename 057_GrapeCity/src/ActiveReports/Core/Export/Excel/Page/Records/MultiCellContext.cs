/*
 * Worksheet context that carries the list of cells one record writes, as
 * MultipleBlankCellsRecord.Write reads from Cells. Unlike ConditionIndexProxy, it cannot wrap
 * another instance of itself and throws NotImplementedException instead.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Summary description for MultiCellContext.
	/// </summary>
	internal class MultiCellContext: WorksheetContext
	{
		private readonly CellListHolder _multiContext;

		public MultiCellContext(RecordContext context)
            : base(context)
		{
            if (context is MultiCellContext)
                throw new NotImplementedException("Proxy for MultiCellContext");

			// Each context gets its own empty list, which callers fill before the record is
			// written.
			_multiContext = new CellListStorage();
		}

		public System.Collections.Generic.IList<WorksheetCell> Cells
		{
			get 
			{ 
				return this._multiContext.Cells; 
			}
		}

		#region abstract mode logic

		private abstract class CellListHolder
		{
			public abstract System.Collections.Generic.IList<WorksheetCell> Cells { get; }
		}

		private class CellListStorage : CellListHolder
		{
            private readonly System.Collections.Generic.List<WorksheetCell> _cells = new System.Collections.Generic.List<WorksheetCell>();

			public override System.Collections.Generic.IList<WorksheetCell> Cells
			{
				get { return this._cells; }
			}
		}

		#endregion
	}
}
