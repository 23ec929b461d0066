/*
 * Edits the server part of an MS SQL connection in a smart panel, stacking a server picker, a
 * logon editor and a database editor. The server combo box and the view model are kept in step
 * both ways: a combo change writes the view model's Server, and the listener copies a changed
 * Server back into the combo text. Dispose releases that listener and unhooks the combo event.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Extensibility.Data;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
  internal sealed partial class SqlConnectionEditor : DesignerActionContainer
  {
    public SqlConnectionEditor(IServiceProvider serviceProvider,
      MsSqlConnectionViewModel msSqlConnectionViewModel)
      : base(serviceProvider, false)
    {
      // The null check must come before InitializeComponents, which reads _viewModel.LoginPassword
      // and passes _viewModel to the database editor.
      _viewModel = msSqlConnectionViewModel ?? throw new ArgumentNullException(nameof(msSqlConnectionViewModel));
      InitializeComponents();
      // Subscribed only after InitializeComponents, because the callback writes to
      // _sqlServerComboBox; the handle is kept so Dispose can stop it.
      _listener = _viewModel.Listen(x => x.Server, 
        o => _sqlServerComboBox.Text = o.Server);
      UpdateUI();
    }

    private void InitializeComponents()
    {
      _labelServerName = Label(DataSourceSmartPanel.ServerName, true);
      _sqlServerComboBox = new SqlServerComboBox(ServiceProvider);
      _sqlServerComboBox.SqlServerChanged += OnSqlServerChanged;
      _serverControlGroup =
         new AssociatedControlGroup(_labelServerName, _sqlServerComboBox, ServiceProvider);
      _sqlServerLogonEditor = new SqlServerLogonEditor(ServiceProvider, _viewModel.LoginPassword);
      _sqlDatabaseConnectEditor = new SqlDatabaseConnectEditor(ServiceProvider, _viewModel);
     
      var layout = Stack(_serverControlGroup, _sqlServerLogonEditor, _sqlDatabaseConnectEditor);
      using (new SuspendLayoutTransaction(this, true))
      {
        AutoScroll = true;
        Controls.Clear();
        Controls.Add(layout);
      }
      // Re-runs layout on resize only while the vertical scroll bar is shown, its range exceeds
      // 100, and that range differs from the stacked layout's height minus one.
      Resize += (s, e) =>
      {
        var vertSrollBar = VerticalScroll;
        if (vertSrollBar != null && vertSrollBar.Visible)
        {
          if(vertSrollBar.Maximum > 100 && VerticalScroll.Maximum != layout.Height - 1)
          {
            PerformLayout();
          }
        }
      };
    }

    private void OnSqlServerChanged(object sender, EventArgs e)
    {
      // Typed text is used when nothing is selected from the list; otherwise the selected item's
      // string wins over the text.
      _viewModel.Server =
        _sqlServerComboBox.SelectedItem == null
          ? Convert.ToString(_sqlServerComboBox.Text, System.Globalization.CultureInfo.InvariantCulture)
          : Convert.ToString(_sqlServerComboBox.SelectedItem, System.Globalization.CultureInfo.InvariantCulture);
    }

    private void UpdateUI()
    {
      // The combo is filled from the view model here only when the connection string is constant.
      if (_viewModel.IsConnectionStringConstant)
      {
        _sqlServerComboBox.Text = _viewModel.Server;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Stops view-model notifications from writing into a combo box that is being disposed.
        _listener?.Dispose();
        if (_sqlServerComboBox != null)
        {
          _sqlServerComboBox.SqlServerChanged -= OnSqlServerChanged;
        }
      }
      base.Dispose(disposing);
    }
  }
}
