using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// Drop-down of the catalogs, or the schemas owned by the user, on the server named by the
	/// builder; it is reloaded on every change to the connection string or a property.
	/// </summary>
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
				// Cleared first, so an empty connection string or any failure leaves an empty
				// list.
				base.Items.Clear();
				if (text == null || text.Length == 0)
				{
					return;
				}
				oleDbConnection = GetConnection();
				if (oleDbConnection == null)
				{
					return;
				}
				try
				{
					oleDbConnection.Open();
					if (oleDbConnection.State == ConnectionState.Open)
					{
						dataTable = oleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Schemata, new object[1]);
						// An empty schema list, or a schema list whose first row carries a catalog
						// name, is taken to mean the server has catalogs, and catalogs are listed
						// instead.
						if (dataTable.Rows.Count == 0 || dataTable.Rows[0][CatalogName].ToString() != "")
						{
							using (DataTable catalogTable = oleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Catalogs, new object[1]))
							{
								foreach (DataRow row in catalogTable.Rows)
								{
									base.Items.Add(row[CatalogName].ToString());
								}
								return;
							}
						}
						string text2 = _connectionBuilder["User Id"];
						if (text2 == null || text2.Length == 0)
						{
							return;
						}
						// Otherwise lists the schemas whose owner is the current user; with no
						// user id nothing is listed.
						dataTable = oleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Schemata, new object[3] { null, null, text2 });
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
			// Any non-empty value, even "false", switches to SSPI and drops the user name and
			// password.
			string text = _connectionBuilder["Integrated Security"];
			bool flag = false;
			if (text != null)
			{
				if (text.Length > 0)
				{
					flag = true;
				}
			}
			string text2 = _connectionBuilder["Provider"];
			string text3 = _connectionBuilder["Data Source"];
			string text4 = _connectionBuilder["User Id"];
			string text5 = _connectionBuilder["Password"];
			// Without a provider and a data source no connection is tried; null tells the caller
			// to leave the list empty.
			if (text2.Length == 0 || text3.Length == 0)
			{
				return null;
			}
			OleDbConnection result = null;
			try
			{
				OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
				builder.Provider = text2;
				builder.DataSource = text3;
				if (flag)
				{
					builder["Integrated Security"] = "SSPI";
				}
				else
				{
					builder["User Id"] = text4;
					builder["Password"] = text5;
				}
				result = new OleDbConnection(builder.ConnectionString);
			}
			catch (Exception)
			{
			}
			return result;
		}
	}
}
