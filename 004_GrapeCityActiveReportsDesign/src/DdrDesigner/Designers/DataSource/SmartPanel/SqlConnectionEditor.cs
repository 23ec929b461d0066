/*
 * Edits the server of a SQL Server connection in the smart panel and stacks the logon and database
 * editors beneath it. The server combo box and the view model stay in step both ways. A
 * SqlServerChanged event writes the chosen server into the view model, and a listener on Server
 * writes changes back into the combo box text. Dispose removes both links.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Viewer.Common.Model;
using TargetLabel = GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;

internal sealed class SqlConnectionEditor : DesignerActionContainer
{
  private readonly MsSqlConnectionViewModel _viewModel;
  private TargetLabel _labelServerName;
  private SqlServerComboBox _sqlServerComboBox;
  private AssociatedControlGroup _serverControlGroup;
  private SqlServerLogonEditor _sqlServerLogonEditor;
  private SqlDatabaseConnectEditor _sqlDatabaseConnectEditor;
  private readonly IDisposable _listener;

  public SqlConnectionEditor(
    IServiceProvider serviceProvider,
    MsSqlConnectionViewModel msSqlConnectionViewModel)
    : base(serviceProvider, false)
  {
    _viewModel = msSqlConnectionViewModel ?? throw new ArgumentNullException(nameof (msSqlConnectionViewModel));
    this.InitializeComponents();
    // This subscription comes after InitializeComponents because the callback writes to the combo
    // box, which must already exist. The returned handle is kept so that Dispose can end the
    // subscription.
    _listener = this._viewModel.Listen(x => x.Server, x =>
    {
      this._sqlServerComboBox.Text = x.Server;
    });
    this.UpdateUI();
  }

  private void InitializeComponents()
  {
    this._labelServerName = this.Label(SmartPanels.DataSource.ServerName, true);
    this._sqlServerComboBox = new SqlServerComboBox(this.ServiceProvider);
    this._sqlServerComboBox.SqlServerChanged += new EventHandler(this.OnSqlServerChanged);
    this._serverControlGroup = new AssociatedControlGroup((Control) this._labelServerName, (Control) this._sqlServerComboBox, this.ServiceProvider);
    this._sqlServerLogonEditor = new SqlServerLogonEditor(this.ServiceProvider, this._viewModel.LoginPassword);
    this._sqlDatabaseConnectEditor = new SqlDatabaseConnectEditor(this.ServiceProvider, this._viewModel);
    Layout layout = this.Stack((Control) this._serverControlGroup, (Control) this._sqlServerLogonEditor, (Control) this._sqlDatabaseConnectEditor);
    using (new SuspendLayoutTransaction((Control) this, true))
    {
      this.AutoScroll = true;
      this.Controls.Clear();
      this.Controls.Add((Control) layout);
    }
    this.Resize += (EventHandler) ((sender, args) =>
    {
      VScrollProperties verticalScroll = this.VerticalScroll;
      // Relayout happens only when a vertical scrollbar is shown with a Maximum above 100 that no
      // longer equals the layout height minus one. Example: with a layout height of 400, a Maximum
      // of 399 is left alone, while 450 triggers PerformLayout.
      if (verticalScroll == null || !verticalScroll.Visible || verticalScroll.Maximum <= 100 || this.VerticalScroll.Maximum == layout.Height - 1)
        return;
      this.PerformLayout();
    });
  }

  private void OnSqlServerChanged(object sender, EventArgs e)
  {
    // A selected list item takes precedence over typed text; with no selection, the free text
    // becomes the server name. Both are converted using the invariant culture.
    this._viewModel.Server = this._sqlServerComboBox.SelectedItem == null ? Convert.ToString(this._sqlServerComboBox.Text, (IFormatProvider) CultureInfo.InvariantCulture) : Convert.ToString(this._sqlServerComboBox.SelectedItem, (IFormatProvider) CultureInfo.InvariantCulture);
  }

  private void UpdateUI()
  {
    // The combo box is seeded from the view model only when the connection string is constant;
    // otherwise it keeps its current text.
    if (!this._viewModel.IsConnectionStringConstant)
      return;
    this._sqlServerComboBox.Text = this._viewModel.Server;
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing)
    {
      // Both links are removed before base disposal, so later view model changes or combo box
      // events no longer reach this editor.
      _listener?.Dispose();
      if (_sqlServerComboBox != null) _sqlServerComboBox.SqlServerChanged -= OnSqlServerChanged;
    }
    base.Dispose(disposing);
  }
}
