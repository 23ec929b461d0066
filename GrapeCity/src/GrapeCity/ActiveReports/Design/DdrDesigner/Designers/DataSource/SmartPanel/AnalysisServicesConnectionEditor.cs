/*
 * Lays out the editing controls for a connection string held by an
 * AnalysisServicesConnectionBuilder: a server name editor, a user name and password editor, a
 * heading, a label and a database combo box. All of these controls share the same builder, so they
 * edit one connection string. The combo box and the builder's "Initial Catalog" key are kept in
 * step in both directions. Picking a database writes the key. A change to the connection string
 * reloads the combo text, but only while the connection string is a constant and not an
 * expression.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System;
using System.Globalization;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed class AnalysisServicesConnectionEditor : DesignerActionContainer
	{
		private AnalysisServicesConnectionBuilder _analysisServicesConnectionBuilder;

		private ServerNameEditor _serverNameEditor;
		private GeneralUserNamePasswordEditor _userNamePasswordEditor;
		private ControlGroupHeadingLabel _labelConnectToDatabase;
		private LabelEx _labelSelectDatabase;
		private DatabaseComboBox _databaseComboBox;

		public AnalysisServicesConnectionEditor(IServiceProvider serviceProvider, AnalysisServicesConnectionBuilder analysisServicesConnectionBuilder)
			:base(serviceProvider)
		{
			// A null builder is rejected here because every child control and both handlers read
			// it.
			if (analysisServicesConnectionBuilder == null)
				throw new ArgumentNullException(nameof(analysisServicesConnectionBuilder));
			_analysisServicesConnectionBuilder = analysisServicesConnectionBuilder;
			// The handler is subscribed before the controls exist, so the starting value is loaded
			// by the explicit UpdateUI call below.
			_analysisServicesConnectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;

			InitializeComponents();
			// An expression connection string has no fixed Initial Catalog to show, so the combo
			// box is only filled for a constant string.
			if ( _analysisServicesConnectionBuilder.ConnectionString.IsConstant )
				UpdateUI();
		}

		private void InitializeComponents()
		{
			_serverNameEditor = new ServerNameEditor(ServiceProvider, _analysisServicesConnectionBuilder);
			_userNamePasswordEditor = new GeneralUserNamePasswordEditor(ServiceProvider, _analysisServicesConnectionBuilder);

			_labelConnectToDatabase = new ControlGroupHeadingLabel(ServiceProvider);
			_labelSelectDatabase = new LabelEx(ServiceProvider);
			_databaseComboBox = new DatabaseComboBox(ServiceProvider, _analysisServicesConnectionBuilder);
			_databaseComboBox.AccessibleName = "DataBaseCombobox";
			using ( new SuspendLayoutTransaction(this))
			{
				// ReSharper disable once VirtualMemberCallInConstructor
				AutoScroll = true;

				// ReSharper disable once VirtualMemberCallInConstructor
				Controls.Clear();

				_labelConnectToDatabase.Text = DataSourceSmartPanel.ConnectToDatabase;
				_labelSelectDatabase.Text = DataSourceSmartPanel.SelectDatabaseName;

				// This is the only path from the user's database choice back into the builder.
				_databaseComboBox.DatabaseChanged += OnDatabaseChanged;

				// ReSharper disable once VirtualMemberCallInConstructor
				Controls.Add(_serverNameEditor);
				Controls.Add(_userNamePasswordEditor);
				Controls.Add(_labelConnectToDatabase);
				Controls.Add(_labelSelectDatabase);
				Controls.Add(_databaseComboBox);

				// ReSharper disable once VirtualMemberCallInConstructor
				Dock = DockStyle.Fill;

				// ReSharper disable once VirtualMemberCallInConstructor
				ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
			}
		}

		private void OnConnectionStringChanged(object sender, EventArgs e)
		{
			if (_analysisServicesConnectionBuilder.ConnectionString.IsConstant)
				UpdateUI();
		}

		private void OnDatabaseChanged(object sender, EventArgs e)
		{
			UpdatePropertyValue(_databaseComboBox.Text, "Initial Catalog");
		}

		private void UpdatePropertyValue(string value, string key)
		{
			var existField = _analysisServicesConnectionBuilder[key];
			// The comparison ignores case under the invariant culture. If only letter case
			// differs, for example "Sales" against "SALES", the builder is not written.
			if (0 == string.Compare(value, existField, true, CultureInfo.InvariantCulture))
				return;

			_analysisServicesConnectionBuilder[key] = value;
		}

		private void UpdateUI()
		{
			// This runs on every constant connection-string change, including changes caused by
			// OnDatabaseChanged writing the same key.
			_databaseComboBox.Text = _analysisServicesConnectionBuilder["Initial Catalog"];
		}
	}
}
