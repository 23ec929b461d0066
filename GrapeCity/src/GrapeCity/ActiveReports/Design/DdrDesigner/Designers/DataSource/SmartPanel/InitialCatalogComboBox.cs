/*
 * Fills a combo box with catalog names, or with schema names owned by the user, read over OLE DB
 * from the connection described by an IAdvancedConnectionBuilder. At construction and on every
 * connection string or property change, the list is cleared and rebuilt. GetConnection assembles a
 * new OleDbConnection from the builder's provider, data source and credentials. The connection is
 * then opened and its schema tables queried. The cursor is restored and the connection closed in a
 * finally block.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed class InitialCatalogComboBox : ComboBoxEx
	{
		private IAdvancedConnectionBuilder _connectionBuilder;
		private const string CatalogName = "CATALOG_NAME";
		private const string SchemaName = "SCHEMA_NAME";
		public InitialCatalogComboBox(IServiceProvider serviceProvider, IAdvancedConnectionBuilder connectionBuilder) : base(serviceProvider, null)
		{
			if (connectionBuilder == null)
			{
				throw new ArgumentNullException("connectionBuilder");
			}
			_connectionBuilder = connectionBuilder;
			_connectionBuilder.ConnectionStringChanged += new EventHandler(ConnectionStringChangedHandler);
			_connectionBuilder.ConnectionPropertyChanged += new EventHandler(ConnectionPropertyChangedHandler);
			InvalidateInitialCatalogList();
		}

		protected override void Dispose(bool disposing)
		{
			if (_connectionBuilder != null)
			{
				_connectionBuilder.ConnectionStringChanged -= new EventHandler(ConnectionStringChangedHandler);
				_connectionBuilder.ConnectionPropertyChanged -= new EventHandler(ConnectionPropertyChangedHandler);
			}
			base.Dispose(disposing);
		}

		private void ConnectionStringChangedHandler(object sender, EventArgs e)
		{
			InvalidateInitialCatalogList();
		}

		private void ConnectionPropertyChangedHandler(object sender, EventArgs e)
		{
			InvalidateInitialCatalogList();
		}

		private void InvalidateInitialCatalogList()
		{
			string text = (string)_connectionBuilder.ConnectionString;
			OleDbConnection oleDbConnection = null;
			DataTable dataTable = null;
			Cursor cursor = base.Cursor;
			try
			{
				base.Cursor = Cursors.AppStarting;
				base.Items.Clear();
				// An empty connection string leaves the list empty.
				if (text == null || text.Length == 0)
				{
					return;
				}
				oleDbConnection = GetConnection();
				if (oleDbConnection == null)
				{
					return;
				}
				// Any exception from opening or querying is swallowed, and items added before it
				// stay in the list.
				try
				{
					oleDbConnection.Open();
					if (oleDbConnection.State == ConnectionState.Open)
					{
						// The one-element restriction array holds null, so all schemata are
						// returned. If there are none, or the first row has a catalog name, the
						// Catalogs rowset is listed instead.
						dataTable = oleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Schemata, new object[1]);
						if (dataTable.Rows.Count == 0 || dataTable.Rows[0][CatalogName].ToString() != "")
						{
							using (DataTable catalogTable = oleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Catalogs, new object[1]))
							{
								foreach (DataRow row in catalogTable.Rows)
								{
									base.Items.Add(row[CatalogName].ToString());
								}
								// Returning from inside the using still runs the outer finally,
								// which disposes the Schemata table and closes the connection.
								return;
							}
						}
						string userId = _connectionBuilder["User Id"];
						if (userId == null || userId.Length == 0)
						{
							return;
						}
						// The third Schemata restriction is the schema owner, so only schemas
						// owned by this user id are listed.
						dataTable = oleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Schemata, new object[3] { null, null, userId });
						foreach (DataRow row2 in dataTable.Rows)
						{
							base.Items.Add(row2[SchemaName].ToString());
						}
					}
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				if (dataTable != null)
				{
					dataTable.Dispose();
				}
				if (oleDbConnection != null && oleDbConnection.State == ConnectionState.Open)
				{
					oleDbConnection.Close();
				}
				base.Cursor = cursor;
			}
		}

		private OleDbConnection GetConnection()
		{
			// Any non-empty value, including "False", switches the connection to SSPI and drops
			// the user id and password.
			string integratedSecurity = _connectionBuilder["Integrated Security"];
			bool useIntegratedSecurity = false;
			if (integratedSecurity != null)
			{
				if (integratedSecurity.Length > 0)
				{
					useIntegratedSecurity = true;
				}
			}
			string provider = _connectionBuilder["Provider"];
			string dataSource = _connectionBuilder["Data Source"];
			string userId = _connectionBuilder["User Id"];
			string password = _connectionBuilder["Password"];
			// Without both a provider and a data source, no connection is built and the list stays
			// empty.
			if (provider.Length == 0 || dataSource.Length == 0)
			{
				return null;
			}
			OleDbConnection result = null;
			try
			{
				OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
				builder.Provider = provider;
				builder.DataSource = dataSource;
				if (useIntegratedSecurity)
				{
					builder["Integrated Security"] = "SSPI";
				}
				else
				{
					builder["User Id"] = userId;
					builder["Password"] = password;
				}
				// The connection is returned unopened, and the caller opens it. An exception while
				// building the connection string yields null.
				result = new OleDbConnection(builder.ConnectionString);
			}
			catch (Exception)
			{
			}
			return result;
		}
	}
}
