/*
 * Edits an embedded data source with three parts: a provider type picker and a transaction editor,
 * both docked left, and a fill panel holding a connection smart panel. All three parts read and
 * write the DataSourceDesigner passed in by the owner. When the provider changes, the new value
 * goes from the picker into the designer. The transaction editor is then refreshed, the connection
 * panel is rebuilt, and the code decides again whether the transaction editor is shown.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	/// <summary>
	/// Properties editor for embedded data source
	/// </summary>
	internal class DataSourceEmbeddedPropertiesEditor : DesignerActionContainer
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="T:DataSourceEmbeddedPropertiesEditor" /> class.
		/// </summary>
		/// <param name="serviceProvider">service provider</param>
		/// <param name="ownerDesigner">data source designer</param>
		public DataSourceEmbeddedPropertiesEditor(IServiceProvider serviceProvider, DataSourceDesigner ownerDesigner) : base(serviceProvider)
		{
			_designer = ownerDesigner;
			_dataSourceProviderTypeEditor = new DataSourceProviderTypeEditor(ServiceProvider, _designer.Component);
			_dataSourceProviderTypeEditor.DataProviderTypeChanged += OnDataProviderTypeChanged;
			_dataSourceProviderTypeEditor.Dock = DockStyle.Left;
			_transactionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, DataSourceSmartPanel.UseTransaction, _designer.TransactionProperty)
			{
				Dock = DockStyle.Left
			};

			// WinForms docks controls from the back of the z-order, which is the last added. The
			// fill panel is therefore added before the two left-docked editors, so it is docked
			// last and takes only the width they leave.
			_childPanel = Stack();
			_childPanel.Dock = DockStyle.Fill;
			using (new SuspendLayoutTransaction(this))
			{
				Controls.Add(_childPanel);
				Controls.Add(_transactionEditor);
				Controls.Add(_dataSourceProviderTypeEditor);
			}
			// Builds the first connection panel, so _connectionEditor is non-null once
			// construction ends; UserContext and NeedUpdateFields read it without a check.
			UpdateEditorSmartPanel();
			ChangeValueUseTransactionVisibility();
		}

		private SmartPanelControl CreateConnectionEditor()
		{
			SmartPanelControl obj = new SmartPanelControl(ServiceProvider)
			{
				WizardGroup = DataSourceSmartPanelBuilder.BuildConnectionInformationSmartPanel(ServiceProvider, _designer),
				Style = SmartPanelStyle.DocumentView,
				Height = 690,
				Margin = Padding.Empty,
				Padding = Padding.Empty,
				Dock = DockStyle.Fill
			};
			return obj;
		}

		private void OnDataProviderTypeChanged(object sender, EventArgs e)
		{
			// The comparison ignores case, so a selection of "ABC" when "abc" is stored returns
			// early and no rebuild happens.
			if (string.Compare(_designer.DataProvider, _dataSourceProviderTypeEditor.SelectedDataProvider, ignoreCase: true) == 0)
			{
				return;
			}

			_designer.DataProvider = _dataSourceProviderTypeEditor.SelectedDataProvider;
			_transactionEditor.UpdateValue();
			UpdateEditorSmartPanel();
		}

		private void UpdateEditorSmartPanel()
		{
			SuspendLayout();
			// The previous panel is removed and disposed before its replacement is built, so the
			// stack holds only one connection panel at a time.
			if (_connectionEditor != null)
			{
				_childPanel.Controls.Remove(_connectionEditor);
				_connectionEditor.Dispose();
			}

			_connectionEditor = CreateConnectionEditor();
			_childPanel.Controls.Add(_connectionEditor);
			// CanUseTransaction is read again after each rebuild, so the transaction editor's
			// visibility follows the provider that was just set.
			ChangeValueUseTransactionVisibility();
			ResumeLayout();
		}

		private void ChangeValueUseTransactionVisibility()
		{
			_transactionEditor.Visible = _designer.CanUseTransaction;
		}

		/// <summary>
		/// Selected panel userContext
		/// </summary>
		public Guid UserContext => _connectionEditor.WizardGroup.CurrentStep.Page.UserContext;

		/// <summary>
		/// settinfs changed
		/// </summary>
		public bool NeedUpdateFields()
		{
			// Returns true when the connection string page reports an edit or the designer reports
			// a provider change. First needs at least one DataSourceConnectionStringPage among the
			// wizard steps and throws if there is none.
			return _connectionEditor.WizardGroup.Steps.Cast<WizardStep>().Select((WizardStep wizardStep) => wizardStep.Page).OfType<DataSourceConnectionStringPage>()
				.First().ConnectionStringIsChanged || _designer.ProviderTypeIsChanged;
		}

		private DataSourceDesigner _designer;
		private DataSourceProviderTypeEditor _dataSourceProviderTypeEditor;
		private TypedValueEditor _transactionEditor;
		private StackPanel _childPanel;
		private SmartPanelControl _connectionEditor;
	}
}
