/*
 * Hosts the editors for an embedded data source: a provider selector, a use-transaction editor and
 * a panel that fills the remaining space with a connection-information smart panel. Choosing a
 * different provider writes it to the designer, refreshes the transaction value and rebuilds the
 * connection panel from the designer's current connection builder. The transaction editor is
 * visible only when the designer says transactions can be used. UserContext and NeedUpdateFields
 * both read the connection panel that currently exists.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Clipboard = System.Windows.Forms.Clipboard;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    internal class DataSourceEmbeddedPropertiesEditor : DesignerActionContainer
    {
        private readonly DataSourceDesigner _designer;
        private readonly DataSourceProviderTypeEditor _dataSourceProviderTypeEditor;
        private readonly TypedValueEditor _transactionEditor;
        /// <summary>
        /// Replaced on every provider change; the previous instance is removed and disposed first.
        /// </summary>
        private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.SmartPanelControl _connectionEditor;
        private readonly VerticalStackPanel _childPanel;

        public DataSourceEmbeddedPropertiesEditor(IServiceProvider sp, DataSourceDesigner designer)
        : base(sp)
        {
            this._designer = designer;
            _dataSourceProviderTypeEditor = new DataSourceProviderTypeEditor(ServiceProvider, _designer.Component);
            _dataSourceProviderTypeEditor.DataProviderTypeChanged += OnDataProviderTypeChanged;
            _dataSourceProviderTypeEditor.Dock = DockStyle.Top;
            _transactionEditor = new TypedValueEditor(ServiceProvider,
                LayoutStyle.NoLabel,
                GrapeCity.ActiveReports.Design.Resources.DataSourceSmartPanel.UseTransaction,
                _designer.TransactionProperty)
            {
                Dock = DockStyle.Top
            };
            _childPanel = Stack();
            _childPanel.Dock = DockStyle.Fill;

            // WinForms docks controls from the end of the collection backwards. Adding the
            // provider editor last therefore puts it at the very top, with the transaction editor
            // below it and the fill panel taking the rest.
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Add(_childPanel);
                Controls.Add(_transactionEditor);
                Controls.Add(_dataSourceProviderTypeEditor);
            }

            // Builds the first connection panel; this must happen after the child panel is in
            // place, because the panel is added into it.
            UpdateEditorSmartPanel();
            ChangeValueUseTransactionVisibility();
        }

        private GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.SmartPanelControl CreateConnectionEditor()
        {
            // Built from the designer's connection builder as it is at call time, which is why a
            // provider change needs a new panel.
            return new GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.SmartPanelControl(ServiceProvider)
            {
                WizardGroup = DataSourceSmartPanelBuilder.BuildConnectionInformationSmartPanel(ServiceProvider,
                    _designer.Component,
                    _designer.GetConnectionBuilder()),
                Style = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.SmartPanelStyle.DocumentView,
                Height = 690,
                Margin = Padding.Empty,
                Padding = Padding.Empty,
                Dock = DockStyle.Fill
            };
        }

        private void OnDataProviderTypeChanged(object sender, EventArgs e)
        {
            // The comparison ignores case, so picking the same provider with different casing
            // changes nothing and does not rebuild the panel.
            if (string.Compare(_designer.DataProvider, _dataSourceProviderTypeEditor.SelectedDataProvider, true) == 0)
            {
                return;
            }

            // The provider is set first because both the transaction refresh and the panel rebuild
            // read the designer's state.
            _designer.DataProvider = _dataSourceProviderTypeEditor.SelectedDataProvider;
            _transactionEditor.UpdateValue();
            UpdateEditorSmartPanel();
        }

        private void UpdateEditorSmartPanel()
        {
            SuspendLayout();
            // Null only on the first call, from the constructor.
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
            // Called again after each rebuild, because the designer's answer can change with the
            // provider.
            _transactionEditor.Visible = _designer.CanUseTransaction;
        }

        /// <summary>
        /// Reads the page of the wizard step that is current in the connection panel.
        /// </summary>
        public Guid UserContext => _connectionEditor.WizardGroup.CurrentStep.Page.UserContext;

        /// <summary>
        /// True when the connection string page reports an edited string or the designer reports a
        /// changed provider type. First throws InvalidOperationException if no step's page is a
        /// DataSourceConnectionStringPage.
        /// </summary>
        public bool NeedUpdateFields()
        {
            return _connectionEditor
                .WizardGroup
                .Steps
                .Cast<GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.WizardStep>()
                .Select(a => a.Page)
                .OfType<DataSourceConnectionStringPage>()
                .First().ConnectionStringIsChanged || _designer.ProviderTypeIsChanged;
        }
    }
}
