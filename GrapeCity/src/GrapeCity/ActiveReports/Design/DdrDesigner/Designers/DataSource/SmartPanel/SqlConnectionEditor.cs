/*
 * Edits a SQL Server connection through a scrollable vertical stack: a server picker, a logon
 * editor and a database editor, all sharing one connection builder. Choosing or typing a server
 * writes the builder's "Data Source" entry. A ConnectionStringChanged or ConnectionPropertyChanged
 * event copies that entry back into the picker while the connection string is constant. Dispose
 * removes the three event subscriptions this class adds.
 */
using System;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed class SqlConnectionEditor : DesignerActionContainer
	{
		private readonly SqlConnectionBuilder _sqlConnectionBuilder;
		private LabelEx _labelServerName;
		private SqlServerComboBox _sqlServerComboBox;
		private GrapeCity.ActiveReports.Design.Controls.AssociatedControlGroup _serverControlGroup;
		private SqlServerLogonEditor _sqlServerLogonEditor;
		private SqlDatabaseConnectEditor _sqlDatabaseConnectEditor;
		private PageReportModel.DataSource _dataSource;

		public SqlConnectionEditor(IServiceProvider serviceProvider, SqlConnectionBuilder sqlConnectionBuilder, PageReportModel.DataSource dataSource)
			: base(serviceProvider, false)
		{
			_sqlConnectionBuilder = sqlConnectionBuilder ?? throw new ArgumentNullException("sqlConnectionBuilder");
			_sqlConnectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;
			// Both builder events go to the same handler, so a property-level change refreshes the
			// server text just as a whole-string change does.
			_sqlConnectionBuilder.ConnectionPropertyChanged += OnConnectionStringChanged;
			_dataSource = dataSource ?? throw new ArgumentNullException("dataSource");
			InitializeComponents();
			// Initial fill of the picker; a non-constant connection string leaves its default text
			// in place.
			if (_sqlConnectionBuilder.ConnectionString.IsConstant)
				UpdateUI();
		}

		private void InitializeComponents()
		{
			_labelServerName = new LabelEx(ServiceProvider, null);
			_labelServerName.Text = Design.Resources.DataSourceSmartPanel.ServerName;
			_labelServerName.AutoSize = true;
			_sqlServerComboBox = new SqlServerComboBox(ServiceProvider);
			_sqlServerComboBox.SqlServerChanged += OnSqlServerChanged;
			_serverControlGroup = new GrapeCity.ActiveReports.Design.Controls.AssociatedControlGroup(_labelServerName, _sqlServerComboBox, ServiceProvider);
			_sqlServerLogonEditor = new SqlServerLogonEditor(ServiceProvider, _sqlConnectionBuilder, _dataSource);
			_sqlDatabaseConnectEditor = new SqlDatabaseConnectEditor(ServiceProvider, _sqlConnectionBuilder);
			VerticalStackPanel layout = Stack(new System.Windows.Forms.Control[]
			{
				_serverControlGroup,
				_sqlServerLogonEditor,
				_sqlDatabaseConnectEditor
			});
			using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this, true))
			{
				AutoScroll = true;
				Controls.Clear();
				Controls.Add(layout);
			}
			// Re-runs layout only when the vertical scrollbar is shown, its Maximum is above 100,
			// and it differs from the stack height minus one. For example, with a stack 400 high,
			// a Maximum of 399 counts as in step and nothing happens, while 520 triggers
			// PerformLayout.
			Resize += (sender, e) =>
			{
				if (VerticalScroll.Visible)
				{
					if (VerticalScroll.Maximum > 100 && VerticalScroll.Maximum != layout.Height - 1)
						PerformLayout();
				}
			};
		}

		private void OnSqlServerChanged(object sender, EventArgs e)
		{
			// No selected item means the name was typed, so the combo box text is used instead;
			// both paths convert with the invariant culture.
			if (_sqlServerComboBox.SelectedItem == null)
			{
				_sqlConnectionBuilder["Data Source"] = Convert.ToString(_sqlServerComboBox.Text, CultureInfo.InvariantCulture);
				return;
			}
			_sqlConnectionBuilder["Data Source"] = Convert.ToString(_sqlServerComboBox.SelectedItem, CultureInfo.InvariantCulture);
		}

		private void OnConnectionStringChanged(object sender, EventArgs e)
		{
			if (_sqlConnectionBuilder.ConnectionString.IsConstant)
				UpdateUI();
		}

		private void UpdateUI()
		{
			_sqlServerComboBox.Text = _sqlConnectionBuilder["Data Source"];
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_sqlConnectionBuilder != null)
				{
					_sqlConnectionBuilder.ConnectionStringChanged -= OnConnectionStringChanged;
					_sqlConnectionBuilder.ConnectionPropertyChanged -= OnConnectionStringChanged;
				}
				if (_sqlServerComboBox != null)
				{
					_sqlServerComboBox.SqlServerChanged -= OnSqlServerChanged;
				}
			}
			base.Dispose(disposing);
		}
	}
}
