/*
 * Hosts the controls for editing an embedded data source: a provider type picker, a
 * use-transaction toggle, and a connection information smart panel below them. Choosing a
 * different provider writes it to the DataSourceDesigner, reloads the transaction value and
 * rebuilds the connection panel from the designer's current state. The owning page reads
 * UserContext and NeedUpdateFields from whichever connection panel is current.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.Form;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal class DataSourceEmbeddedPropertiesEditor : DesignerActionContainer
    {
        private readonly DataSourceDesigner _designer;
        private readonly DataSourceProviderTypeEditor _dataSourceProviderTypeEditor;
        private readonly TypedValueEditor _transactionEditor;
        private SmartPanelControl _connectionEditor;
        private readonly Win.Internal.VerticalStackPanel _childPanel;

        public DataSourceEmbeddedPropertiesEditor(IServiceProvider serviceProvider, DataSourceDesigner designer) : base(serviceProvider)
        {
            _designer = designer;

            _dataSourceProviderTypeEditor = new DataSourceProviderTypeEditor(ServiceProvider, _designer.Component);
            _dataSourceProviderTypeEditor.DataProviderTypeChanged += OnDataProviderTypeChanged;
            _dataSourceProviderTypeEditor.Dock = DockStyle.Top;

            _transactionEditor = new TypedValueEditor(ServiceProvider,
                                                      LayoutStyle.NoLabel,
                                                      Resources.SmartPanels.DataSource.UseTransaction,
                                                      _designer.TransactionProperty);

            _transactionEditor.Dock = DockStyle.Top;

            _childPanel = Stack();
            _childPanel.Dock = DockStyle.Fill;

            // The fill panel is added first and the provider editor last. WinForms docks controls
            // in reverse z-order, so the provider editor sits topmost, the transaction editor sits
            // under it, and the child panel fills the remaining space.
            using (var transaction = new SuspendLayoutTransaction(this))
            {
                Controls.Add(_childPanel);
                Controls.Add(_transactionEditor);
                Controls.Add(_dataSourceProviderTypeEditor);
            }

            UpdateEditorSmartPanel();
            ChangeValueUseTransactionVisibility();
        }

        private SmartPanelControl CreateConnectionEditor()
        {
            var smartPanel = new SmartPanelControl(ServiceProvider)
            {
                WizardGroup = DataSourceSmartPanelBuilder.BuildConnectionInformationSmartPanel(ServiceProvider, _designer),
                Style = SmartPanelStyle.DocumentView,
                Height = 690,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
                Dock = DockStyle.Fill
            };
            return smartPanel;
        }

        private void OnDataProviderTypeChanged(object sender, EventArgs e)
        {
            // The comparison ignores case, so a change in letter case alone does not rebuild the
            // panel.
            if (string.Compare(_designer.DataProvider, _dataSourceProviderTypeEditor.SelectedDataProvider, true) == 0)
                return;

            _designer.DataProvider = _dataSourceProviderTypeEditor.SelectedDataProvider;
            // The new provider can change both the transaction value and CanUseTransaction. The
            // value is reloaded here, and visibility is reset inside UpdateEditorSmartPanel.
            _transactionEditor.UpdateValue();

            UpdateEditorSmartPanel();
        }

        private void UpdateEditorSmartPanel()
        {
            SuspendLayout();

            // The old panel is detached and disposed before a new one replaces it, so the child
            // panel holds one connection panel at a time.
            if (_connectionEditor != null)
            {
                _childPanel.Controls.Remove(_connectionEditor);
                _connectionEditor.Dispose();
            }

            _connectionEditor = CreateConnectionEditor();
            _childPanel.Controls.Add(_connectionEditor);

            ChangeValueUseTransactionVisibility();

            ResumeLayout();
        }

        private void ChangeValueUseTransactionVisibility()
        {
            _transactionEditor.Visible = _designer.CanUseTransaction;
        }

        /// <summary>
        /// Reads the context of the wizard step that is current in the most recently built
        /// connection panel.
        /// </summary>
        public Guid UserContext => _connectionEditor.WizardGroup.CurrentStep.Page.UserContext;

        /// <summary>
        /// Returns <see langword="true"/> if the connection string page or the provider type has changed
        /// or <see langword="false"/> otherwise.
        /// </summary>
        public bool NeedUpdateFields()
        {
            // First throws if no wizard step uses a DataSourceConnectionStringPage.
            var connstringPage = _connectionEditor.WizardGroup.Steps.Cast<WizardStep>().Select(step => step.Page).OfType<DataSourceConnectionStringPage>().First();
            return connstringPage.ConnectionStringIsChanged || _designer.ProviderTypeIsChanged;
        }
    }
}
