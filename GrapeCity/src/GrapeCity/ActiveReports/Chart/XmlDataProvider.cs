using System;
using System.Data;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Represents the column provider for XML.
	/// </summary>
	public sealed class XmlDataProvider : IItemCollection2
	{
		private DataView view;
		private string columnName;

		/// <summary>
		/// Initializes a new instance of the XmlDataProvider class.
		/// </summary>
		/// <param name="dataSource">Instant that gets the fields of the table.</param>
		/// <param name="columnName">Name of the column.</param>
		public XmlDataProvider(object dataSource, string columnName)
		{
			this.view = XmlDataProvider.CreateView(dataSource);
			this.columnName = columnName;
		}

		private static DataView CreateView(object source)
		{
			DataTable dataTable = null;
			if (source is System.Data.IDbCommand) {
				System.Data.IDbCommand command = (System.Data.IDbCommand)source;
				if (command.Connection.State != System.Data.ConnectionState.Open) {
					command.Connection.Open();
				}
				using (IDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.CloseConnection)) {
					using (DataViewProvider.DataTableAdapter fromReader = new DataViewProvider.DataTableAdapter()) {
						dataTable = new DataTable();
						dataTable.Locale = System.Globalization.CultureInfo.InvariantCulture;
						fromReader.FillTable(dataTable, reader);
					}
				}
				return new DataView(dataTable);
			}
			else if (source is DataSet) {
				dataTable = ((DataSet)source).Tables[0];
			}
			else if (source is DataTable) {
				dataTable = ((DataTable)source);
			}
			if (source is DataView) {
				return (DataView)source;
			}
			if (dataTable != null) {
				return new DataView(dataTable);
			}
			throw new ArgumentException(ResourceStringTable.GetResourceString(21865) + source.GetType().ToString() + ResourceStringTable.GetResourceString(21770), ResourceStringTable.GetResourceString(21800));
		}

		/// <summary>
		/// Gets the actual count.
		/// </summary>
		public int Count => view.Count;

		/// <summary>
		/// Gets the object of the specified column.
		/// </summary>
		public object this[int index] {
			get {
				object value = this.view[index][this.columnName];
				return value is DBNull ? null : value;
			}
		}
	}
}
