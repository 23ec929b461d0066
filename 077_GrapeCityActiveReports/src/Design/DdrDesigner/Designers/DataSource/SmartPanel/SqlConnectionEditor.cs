/*
 * Hosts the SQL Server connection panel: a labelled server combo box stacked above a logon editor
 * and a database editor, all sharing one MsSqlConnectionViewModel. Server is kept in step both
 * ways: choosing or typing a server writes the view model, and a listener on the view model's
 * Server pushes changes back into the combo box text. Dispose drops both the listener and the
 * combo box event.
 */
using System;
using System.Globalization;

using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal sealed class SqlConnectionEditor : DesignerActionContainer
    {
        private readonly MsSqlConnectionViewModel _viewModel;
        private LabelEx _labelServerName;
        private SqlServerComboBox _sqlServerComboBox;
        private AssociatedControlGroup _serverControlGroup;
        private SqlServerLogonEditor _sqlServerLogonEditor;
        private SqlDatabaseConnectEditor _sqlDatabaseConnectEditor;
        private readonly IDisposable _listener;

        public SqlConnectionEditor(IServiceProvider serviceProvider, MsSqlConnectionViewModel msSqlConnectionViewModel) :
            base(serviceProvider, false)
        {
            _viewModel = msSqlConnectionViewModel ?? throw new ArgumentNullException(nameof(msSqlConnectionViewModel));
            InitializeComponents();
            // Registered after InitializeComponents because the callback writes to
            // _sqlServerComboBox, which is created there.
            _listener = _viewModel.Listen(x => x.Server, c =>
            {
                _sqlServerComboBox.Text = c.Server;
            });

            UpdateUI();
        }

        private void InitializeComponents()
        {
            _labelServerName = Label(Resources.DataSourceSmartPanel.ServerName, true);

            _sqlServerComboBox = new SqlServerComboBox(ServiceProvider);
            _sqlServerComboBox.SqlServerChanged += OnSqlServerChanged;
            _serverControlGroup = new AssociatedControlGroup(_labelServerName, _sqlServerComboBox, ServiceProvider);

            _sqlServerLogonEditor = new SqlServerLogonEditor(ServiceProvider, _viewModel.LoginPassword);
            _sqlDatabaseConnectEditor = new SqlDatabaseConnectEditor(ServiceProvider, _viewModel);

            var layout = Stack(_serverControlGroup, _sqlServerLogonEditor, _sqlDatabaseConnectEditor);

            using (new SuspendLayoutTransaction(this, true)) {
                AutoScroll = true;
                Controls.Clear();
                Controls.Add(layout);
            }

            // Relayouts when the scrollbar range stops matching the content: with layout.Height
            // 400 the expected Maximum is 399, so a Maximum of 520 triggers PerformLayout, while
            // Maxima of 100 or less are ignored.
            Resize += (o, _) =>
            {
                var scroll = VerticalScroll;
                if (scroll != null && scroll.Visible && scroll.Maximum > 100 && VerticalScroll.Maximum != layout.Height - 1)
                {
                    PerformLayout();
                }
            };
        }

        private void OnSqlServerChanged(object sender, EventArgs e)
        {
            // A picked list item wins over typed text; with no selection, whatever was typed
            // becomes the server.
            _viewModel.Server = _sqlServerComboBox.SelectedItem == null
                ? Convert.ToString(_sqlServerComboBox.Text, CultureInfo.InvariantCulture)
                : Convert.ToString(_sqlServerComboBox.SelectedItem, CultureInfo.InvariantCulture);
        }

        private void UpdateUI()
        {
            // Seeds the combo box from the view model only for a constant connection string;
            // otherwise the box keeps its own initial content.
            if (_viewModel.IsConnectionStringConstant)
                _sqlServerComboBox.Text = _viewModel.Server;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stops view model changes from writing into a combo box that is being disposed.
                _listener?.Dispose();
                if (_sqlServerComboBox != null)
                    _sqlServerComboBox.SqlServerChanged -= OnSqlServerChanged;
            }
            base.Dispose(disposing);
        }
    }
}
