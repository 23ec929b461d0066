/*
 * Exposes the protected DbDataAdapter.Fill(DataTable, IDataReader) through FillFromDataReader, so
 * the rows of an open data reader can be loaded into a DataTable; the adapter is used only for
 * filling.
 */
using System.Data;

namespace GrapeCity.ActiveReports.Internal
{
	internal class ReportDataAdapter : System.Data.Common.DbDataAdapter
	{
		public int FillFromDataReader(global::System.Data.DataTable dataTable, global::System.Data.IDataReader dataReader)
		{
			return base.Fill(dataTable: dataTable, dataReader: dataReader);
		}

		/// <summary>
		/// The row-update event hooks are required by the abstract base; here they create no event
		/// arguments and raise nothing.
		/// </summary>
		protected override global::System.Data.Common.RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
		{
			return null;
		}

		protected override global::System.Data.Common.RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, System.Data.Common.DataTableMapping tableMapping)
		{
			return null;
		}

		protected override void OnRowUpdated(global::System.Data.Common.RowUpdatedEventArgs value)
		{
		}

		protected override void OnRowUpdating(global::System.Data.Common.RowUpdatingEventArgs value)
		{
		}
	}
}
