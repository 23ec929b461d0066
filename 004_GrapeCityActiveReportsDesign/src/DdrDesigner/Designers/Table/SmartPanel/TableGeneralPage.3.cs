/*
 * Builds the General tab of the table smart panel as one stacked control. The stack holds a name
 * editor, a new-section toggle, a page-break editor and a header/footer editor. The page-break
 * editor is left out when the table belongs to an FPL or dashboard report. The header/footer
 * editor binds RepeatOnNewPage on the table's Header and Footer rows, and PreventOrphanedHeader
 * and PreventOrphanedFooter on the table. After any of these changes, it raises a
 * component-changed notification for the table through IComponentChangeService so the designer
 * treats the table as modified.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportsApplication;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.Selection;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel
{
    internal sealed partial class TableGeneralPage : TablePageBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TableGeneralPage" /> class.
        /// </summary>
        public TableGeneralPage(TableDesigner designer) :
            base(designer, "General_Panel", false)
        {
            // InitializeComponent clears Controls before adding the stack, so the page ends up
            // holding exactly one child control.
            InitializeComponent();
        }

        /// <summary>
        /// Initializes the controls on the page.
        /// </summary>
        private void InitializeComponent()
        {
            var nameEditor = new ReportItemNameTooltipDataSetNameEditor(ServiceProvider, Table);
            var newSectionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, CommonSmartPanel.NewSectionGeneralTab, Table, "NewSection");
            var controls = new List<Control>() { nameEditor, newSectionEditor };
            if (!(this.Table.IsFplReport() == true || this.Table.IsDashboardReport()))
            {
                var pageBreakEditor = new PageBreaksEditor(ServiceProvider, Table, TableSmartPanel.InsertPageBreakBeforeTable, TableSmartPanel.InsertPageBreakAfterTable, TableSmartPanel.FitTableOnSinglePage, true);
                controls.Add(pageBreakEditor);
            }
            var headerFooterEditor = new HeaderFooterEditor(ServiceProvider, Table);
            controls.Add(headerFooterEditor);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(Stack(true, controls.ToArray()));
            }
        }

        /// <inheritdoc />
        public override Guid UserContext => SmartPanelContexts.TableSPGeneralContext;

        /// <summary>
        /// Provides a way to toggle column headers and footers on and off.
        /// </summary>
        internal partial class HeaderFooterEditor : DesignerActionContainer
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="HeaderFooterEditor" /> class.
            /// </summary>
            /// <param name="serviceProvider">An <see cref="DesignerActionService" />.</param>
            /// <param name="table">Component that owns the editor.</param>
            public HeaderFooterEditor(IServiceProvider serviceProvider, GrapeCity.ActiveReports.PageReportModel.Table table) : base(serviceProvider)
            {
                // Checked before InitializeComponent because that method dereferences
                // _table.Header and _table.Footer.
                _table = table ?? throw new ArgumentNullException(nameof(table));
                InitializeComponent();
            }

            /// <summary>
            /// Initializes the controls on the editor.
            /// </summary>
            private void InitializeComponent()
            {
                _editorLabel = new LabelEx(ServiceProvider, null);
                _typedValueRepeatHeader = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, TableSmartPanel.RepeatHeaderRow, _table.Header, "RepeatOnNewPage");
                _typedValueRepeatFooter = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, TableSmartPanel.RepeatFooterRow, _table.Footer, "RepeatOnNewPage");
                _typedValuePreventOrphanedFooter = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, TableSmartPanel.PreventOrphanedFooter, _table, "PreventOrphanedFooter");
                _typedValuePreventOrphanedHeader = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, TableSmartPanel.PreventOrphanedHeader, _table, "PreventOrphanedHeader");

                using (new SuspendLayoutTransaction(this))
                {
                    Controls.Clear();

                    _editorLabel.TabStop = false;
                    _editorLabel.Text = TableSmartPanel.HeaderFooter;

                    _typedValueRepeatHeader.ValueChanged += OnValueChanged;
                    _typedValueRepeatHeader.Indentions = 1;
                    _typedValueRepeatFooter.ValueChanged += OnValueChanged;
                    _typedValueRepeatFooter.Indentions = 1;
                    _typedValuePreventOrphanedFooter.ValueChanged += OnValueChanged;
                    _typedValuePreventOrphanedFooter.Indentions = 1;
                    _typedValuePreventOrphanedHeader.ValueChanged += OnValueChanged;
                    _typedValuePreventOrphanedHeader.Indentions = 1;

                    Controls.Add(_editorLabel);
                    Controls.Add(_typedValueRepeatHeader);
                    Controls.Add(_typedValueRepeatFooter);
                    Controls.Add(_typedValuePreventOrphanedHeader);
                    Controls.Add(_typedValuePreventOrphanedFooter);

                    ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider));
                }
            }

            /// <summary>
            /// Called when the value of the control is changed and notifies VS Designer that it should serialize this object.
            /// </summary>
            /// <param name="sender">The typed value editor.</param>
            /// <param name="e">Not used.</param>
            private void OnValueChanged(object sender, EventArgs e)
            {
                // An unsited table has no service provider to ask, so the notification is skipped
                // without error.
                if (_table == null || _table.Site == null)
                {
                    return;
                }

                // If the host offers no change service, there is no one to notify and the handler
                // stops here.
                if (!(_table.Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService designerChangeService))
                {
                    return;
                }

                // Reports the table itself even when the edit was to a Header or Footer row
                // property. A null member and null old and new values signal only that something
                // on the table changed, without naming what.
                designerChangeService.OnComponentChanged(_table, null, null, null);
            }
        }
    }
}
