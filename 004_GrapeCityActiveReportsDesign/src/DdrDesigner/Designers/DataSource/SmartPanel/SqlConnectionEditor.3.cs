using System;
using System.Windows.Forms;
using System.Globalization;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// Represents the dialog part where the SQL Server, the logon credentials and the database can be specified.
	/// </summary>
	internal sealed partial class SqlConnectionEditor : DesignerActionContainer
	{
		public SqlConnectionEditor(IServiceProvider sp, SqlConnectionBuilder sqlConnectionBuilder, GrapeCity.ActiveReports.PageReportModel.DataSource dataSource) : base(sp, false)
		{
			this._sqlConnectionBuilder = sqlConnectionBuilder ?? throw new ArgumentNullException(nameof(sqlConnectionBuilder));
			// Both events share one handler. The builder is passed in, so Dispose removes these
			// subscriptions to drop its reference to this editor.
			this._sqlConnectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;
			this._sqlConnectionBuilder.ConnectionPropertyChanged += OnConnectionStringChanged;
			this._dataSource = dataSource ?? throw new ArgumentNullException(nameof(dataSource));
			// Initialize Form Components
			InitializeComponents();
			// Must follow InitializeComponents, which creates the combo box that UpdateUI writes
			// to. When the connection string is not constant the combo box text is left unchanged.
			if (_sqlConnectionBuilder.ConnectionString.IsConstant)
				UpdateUI();
		}

		// Initialize Winform components
		private void InitializeComponents()
		{
			// Create Labels
			_labelServerName = new GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.LabelEx(this.ServiceProvider, null) { Text = GrapeCity.ActiveReports.Design.Resources.DataSourceSmartPanel.ServerName, AutoSize = true };
			// Create Combobox
			_sqlServerComboBox = new SqlServerComboBox(this.ServiceProvider);
			_sqlServerComboBox.SqlServerChanged += this.OnSqlServerChanged;
			// Create Control Groups
			_serverControlGroup = new GrapeCity.ActiveReports.Design.Controls.AssociatedControlGroup(_labelServerName, _sqlServerComboBox, this.ServiceProvider);
			// Create the editors
			_sqlServerLogonEditor = new SqlServerLogonEditor(ServiceProvider, _sqlConnectionBuilder, this._dataSource);
			_sqlDatabaseConnectEditor = new SqlDatabaseConnectEditor(ServiceProvider, _sqlConnectionBuilder);
			// Create the layout
			var layout = Stack(_serverControlGroup, _sqlServerLogonEditor, _sqlDatabaseConnectEditor);
			// Layout is suspended while the controls are replaced and resumes when the using block
			// ends.
			using (new GrapeCity.ActiveReports.Design.Controls.SuspendLayoutTransaction(this, true)) {
				this.AutoScroll = true;
				this.Controls.Clear();
				Controls.Add(layout);
			}
			// After a resize the scroll range can fall out of step with the stacked layout. For a
			// 600 px layout the expected Maximum is 599. A differing Maximum above 100 forces a
			// new layout pass.
			this.Resize += (s, e) => {
				if (VerticalScroll.Visible) {
					if (VerticalScroll.Maximum > 100) {
						if (VerticalScroll.Maximum != layout.Height - 1) {
							this.PerformLayout();
						}
					}
				}
			};
		}

		/// <summary>
		/// Sets the selected item to the Server Dropdown Combobox
		/// </summary>
		/// <param name="sender"><see cref="object"/>Object that triggered this event</param>
		/// <param name="additionalData"><see cref="EventArgs"/>EventArgs passed with this event</param>
		private void OnSqlServerChanged(object sender, EventArgs additionalData)
		{
			// A null SelectedItem means the text was typed rather than picked from the list.
			if (this._sqlServerComboBox.SelectedItem == null) {
				// Set connection builder data source value to Text,
				// This is the case, where the user has typed into ComboBox
				this._sqlConnectionBuilder["Data Source"] = Convert.ToString(this._sqlServerComboBox.Text, System.Globalization.CultureInfo.InvariantCulture);
			}
			else {
				// Set connection builder data source value to selected value
				this._sqlConnectionBuilder["Data Source"] = Convert.ToString(this._sqlServerComboBox.SelectedItem, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		/// <summary>
		/// Event handler for when the connection string or a connection property has changed in the <see cref="SqlConnectionBuilder"/>
		/// </summary>
		/// <param name="sender">This event sender object</param>
		/// <param name="additionalData">Additional data sent with this event</param>
		private void OnConnectionStringChanged(object sender, EventArgs additionalData)
		{
			// Same guard as in the constructor: only a constant connection string is copied to the
			// UI.
			if (this._sqlConnectionBuilder.ConnectionString.IsConstant) {
				UpdateUI();
			}
		}

		/// <summary>
		/// This method updates the UI according with the data source property current data. 
		/// </summary>
		private void UpdateUI()
		{
			// Update Server Name from the current activated data source.
			this._sqlServerComboBox.Text = this._sqlConnectionBuilder["Data Source"];
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control"/> and its child controls and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			// Null checks cover members that were never assigned.
			if (disposing) {
				if (this._sqlConnectionBuilder != null) {
					this._sqlConnectionBuilder.ConnectionStringChanged -= OnConnectionStringChanged;
					this._sqlConnectionBuilder.ConnectionPropertyChanged -= OnConnectionStringChanged;
				}
				if (this._sqlServerComboBox != null) {
					this._sqlServerComboBox.SqlServerChanged -= this.OnSqlServerChanged;
				}
			}
			base.Dispose(disposing);
		}
	}
}
