/*
 * Fills a combo box with the catalogs or schemas of an OLE DB source described by an advanced
 * connection builder. The list is rebuilt at construction and on every connection string or
 * property change of the builder. Each rebuild opens a new OleDbConnection built from the
 * provider, data source and credentials in the builder, reads schema rowsets, and closes the
 * connection again.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
  internal sealed partial class InitialCatalogComboBox : ComboBoxEx
  {
    public InitialCatalogComboBox(IServiceProvider serviceProvider, IAdvancedConnectionBuilder connectionBuilder)
      : base(serviceProvider, null)
    {
      if (connectionBuilder == null)
        throw new ArgumentNullException(nameof (connectionBuilder));
      this._connectionBuilder = connectionBuilder;
      this._connectionBuilder.ConnectionStringChanged += new EventHandler(this.ConnectionStringChangedHandler);
      this._connectionBuilder.ConnectionPropertyChanged += new EventHandler(this.ConnectionPropertyChangedHandler);
      // Filling the list at construction makes the combo box show choices without waiting for the
      // first change event.
      this.InvalidateInitialCatalogList();
    }

    protected override void Dispose(bool disposing)
    {
      if (this._connectionBuilder != null)
      {
        this._connectionBuilder.ConnectionStringChanged -= new EventHandler(this.ConnectionStringChangedHandler);
        this._connectionBuilder.ConnectionPropertyChanged -= new EventHandler(this.ConnectionPropertyChangedHandler);
      }
      base.Dispose(disposing);
    }

    private void ConnectionStringChangedHandler(object sender, EventArgs e) => this.InvalidateInitialCatalogList();

    private void ConnectionPropertyChangedHandler(object sender, EventArgs e) => this.InvalidateInitialCatalogList();

    private void InvalidateInitialCatalogList()
    {
      // The list is first cleared, and then stays empty when the connection string is empty or no
      // connection can be built.
      string connectionString = (string) this._connectionBuilder.ConnectionString;
      DataTable schemaTable = (DataTable) null;
      OleDbConnection connection = (OleDbConnection) null;
      Cursor cursor = this.Cursor;
      try
      {
        // The wait cursor shows while the connection is opened. The original cursor is restored in
        // the finally block on every path.
        this.Cursor = Cursors.AppStarting;
        this.Items.Clear();
        if (connectionString == null || connectionString.Length == 0 || (connection = this.GetConnection()) == null)
          return;
        try
        {
          // Any failure while opening the connection or reading the schema is swallowed. Items
          // added before the failure stay in the list.
          connection.Open();
          if (connection.State == ConnectionState.Open)
          {
            schemaTable = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Schemata, new object[1]);
            // Schemata are read with a single null restriction. If they return no rows, or the
            // first row has a catalog name, catalogs are listed. Otherwise the source is treated
            // as schema-based, and schemas are listed.
            if (schemaTable.Rows.Count == 0 || schemaTable.Rows[0][InitialCatalogComboBox.CatalogName].ToString() != "")
            {
              using (DataTable catalogTable = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Catalogs, new object[1]))
              {
                foreach (DataRow row in catalogTable.Rows)
                  this.Items.Add((object) row[InitialCatalogComboBox.CatalogName].ToString());
              }
            }
            else
            {
              string userId = this._connectionBuilder["User Id"];
              // Without a user id there is no owner to filter schemas by, so the list stays empty.
              if (userId == null || userId.Length == 0)
                return;
              // The second restriction limits schemata to those owned by the user id.
              schemaTable = connection.GetOleDbSchemaTable(OleDbSchemaGuid.Schemata, new object[2]
              {
                null,
                userId
              });
              foreach (DataRow row in schemaTable.Rows)
                this.Items.Add((object) row[InitialCatalogComboBox.SchemaName].ToString());
            }
          }
        }
        catch (Exception)
        {
        }
      }
      finally
      {
        // Disposes the last schemata table that was read and closes the connection only if it is
        // still open.
        schemaTable?.Dispose();
        if (connection != null && connection.State == ConnectionState.Open)
          connection.Close();
        this.Cursor = cursor;
      }
    }

    private OleDbConnection GetConnection()
    {
      // Any non-empty value, whatever its text, selects the integrated security connection string.
      string integratedSecurity = this._connectionBuilder["Integrated Security"];
      bool useIntegratedSecurity = false;
      if (integratedSecurity != null && integratedSecurity.Length > 0)
        useIntegratedSecurity = true;
      string provider = this._connectionBuilder["Provider"];
      string dataSource = this._connectionBuilder["Data Source"];
      string userId = this._connectionBuilder["User Id"];
      string password = this._connectionBuilder["Password"];
      // Returns null when the provider or the data source is empty, and
      // InvalidateInitialCatalogList then leaves the list empty.
      if (provider.Length == 0 || dataSource.Length == 0)
        return (OleDbConnection) null;
      // The integrated format receives the provider and data source. The other format also
      // receives the user id and the password, in that order.
      string connectionString = useIntegratedSecurity ? string.Format(InitialCatalogComboBox.CnnStringIntegratedSecurity, (object) provider, (object) dataSource) : string.Format(InitialCatalogComboBox.CnnStringUserIDPassword, (object) provider, (object) dataSource, (object) userId, (object) password);
      OleDbConnection connection = (OleDbConnection) null;
      try
      {
        // If the constructor rejects the string, the exception is swallowed and null is returned.
        connection = new OleDbConnection(connectionString);
      }
      catch (Exception)
      {
      }
      return connection;
    }
  }
}
