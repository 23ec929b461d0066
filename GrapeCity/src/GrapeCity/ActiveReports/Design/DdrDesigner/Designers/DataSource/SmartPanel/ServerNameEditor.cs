/*
 * Mirrors the "Data Source" entry of an advanced connection builder in a labelled text box, in
 * both directions. Text goes into the builder when the box passes validation. The builder's
 * ConnectionStringChanged event copies the entry back into the box, but only while the connection
 * string is constant, so an expression-based string leaves the box as it is. The subscription
 * taken in the constructor is released in Dispose.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel.ConnectionBuilders.Base;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal sealed class ServerNameEditor : DesignerActionContainer
	{
		public ServerNameEditor(IServiceProvider serviceProvider, IAdvancedConnectionBuilder connectionBuilder)
			: base(serviceProvider)
		{
			if (connectionBuilder == null)
			{
				throw new ArgumentNullException("connectionBuilder");
			}
			_connectionBuilder = connectionBuilder;
			_connectionBuilder.ConnectionStringChanged += OnConnectionStringChanged;
			InitializeComponents();
			// Initial fill; with a non-constant connection string the box keeps its default text.
			if (_connectionBuilder.ConnectionString.IsConstant)
			{
				UpdateUI();
			}
		}

		private void InitializeComponents()
		{
			_labelServerName = new LabelEx(ServiceProvider, null);
			_textBoxServerName = new TextBoxEx(ServiceProvider, null);
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				_labelServerName.AutoSize = true;
				_labelServerName.Text = Design.Resources.DataSourceSmartPanel.ServerName;
				// Validated fires once, after focus leaves and validation succeeds, so the builder
				// is not updated on each keystroke.
				_textBoxServerName.Validated += OnServerNameValidated;
				_controlGroup = new AssociatedControlGroup(_labelServerName, _textBoxServerName, ServiceProvider);
				Controls.Add(_controlGroup);
				ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_connectionBuilder != null)
				{
					_connectionBuilder.ConnectionStringChanged -= OnConnectionStringChanged;
				}
			}
			base.Dispose(disposing);
		}

		private void OnServerNameValidated(object sender, EventArgs e)
		{
			// The raw text is stored as is, so clearing the box stores an empty "Data Source"
			// value.
			_connectionBuilder["Data Source"] = _textBoxServerName.Text;
		}
		
		private void OnConnectionStringChanged(object sender, EventArgs e)
		{
			if (_connectionBuilder.ConnectionString.IsConstant)
			{
				UpdateUI();
			}
		}

		private void UpdateUI()
		{
			_textBoxServerName.Text = _connectionBuilder["Data Source"];
		}

		private LabelEx _labelServerName;
		private TextBoxEx _textBoxServerName;
		private IAdvancedConnectionBuilder _connectionBuilder;
		AssociatedControlGroup _controlGroup;
	}
}
