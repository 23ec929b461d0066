/*
 * Builds the table's General smart-panel page as one vertical stack of editors: the
 * name/tooltip/dataset editor always, a NewSection editor when the designer has that property,
 * page-break options unless the report is FPL or a dashboard, and the header/footer editor when
 * any of its four properties exists.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Support;

using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Extensibility.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Extensibility.Shared;
using GrapeCity.ActiveReports.Design.DdrDesigner.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.UI.Converters;


namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Table.SmartPanel;

internal sealed class TableGeneralPage : TablePageBase
{
    public TableGeneralPage(TableDesigner tableDesigner)
        : base(tableDesigner, "General_Panel", false)
    {
        InitializeComponent();
    }

    /// <summary>
    /// Editors are collected first and then added in one Stack call inside a suspended layout, so
    /// their order in the list is their order on screen.
    /// </summary>
    private void InitializeComponent()
    {
        ReportItemNameTooltipDataSetNameEditor nameEditor = new ReportItemNameTooltipDataSetNameEditor(ServiceProvider, Table);
        var editors = new List<Control>() { nameEditor };

        if (TableDesigner.HasAny("NewSection"))
            editors.Add(Editor(Table, "NewSection", Resources.SmartPanels.Common.NewSectionGeneralTab));

        if (!ReportHelper.IsFplReport(Table) && !ReportHelper.IsDashboardReport(Table))
        {
            var pageBreaks = new PageBreaksEditor(ServiceProvider, Table, Resources.SmartPanels.Table.InsertPageBreakBeforeTable, Resources.SmartPanels.Table.InsertPageBreakAfterTable, Resources.SmartPanels.Table.FitTableOnSinglePage, true);
            editors.Add(pageBreaks);
        }

        if (TableDesigner.HasAny("RepeatFooterOnNewPage",
            "RepeatHeaderOnNewPage",
            "PreventOrphanedFooter",
            "PreventOrphanedHeader"))
        {
            HeaderFooterEditor headerFooterEditor = new HeaderFooterEditor(ServiceProvider, Table);
            editors.Add(headerFooterEditor);
        }

        using(new SuspendLayoutTransaction(this))
        {
            Controls.Clear();
            Controls.Add(Stack(true, editors.ToArray()));
        }
    }

    public override Guid UserContext => SmartPanelContexts.TableSPGeneralContext;

    internal class HeaderFooterEditor : DesignerActionContainer
    {
        private LabelEx _editorLabel;

        private TypedValueEditor _typedValueRepeatHeader;
        private TypedValueEditor _typedValueRepeatFooter;
        private TypedValueEditor _typedValuePreventOrphanedFooter;
        private TypedValueEditor _typedValuePreventOrphanedHeader;
        private readonly PageReportModel.Table _table;

        public HeaderFooterEditor(IServiceProvider provider, PageReportModel.Table table)
            : base(provider)
        {
            _table = table ?? throw new ArgumentNullException(nameof(table));
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            _editorLabel = new LabelEx(ServiceProvider, null);

            _typedValueRepeatHeader = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Resources.SmartPanels.Table.RepeatHeaderRow,
                _table.Header, "RepeatOnNewPage");
            _typedValueRepeatFooter = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Resources.SmartPanels.Table.RepeatFooterRow,
                _table.Footer, "RepeatOnNewPage");
            _typedValuePreventOrphanedFooter = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Resources.SmartPanels.Table.PreventOrphanedFooter,
                _table, "PreventOrphanedFooter");
            _typedValuePreventOrphanedHeader = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, Resources.SmartPanels.Table.PreventOrphanedHeader,
                _table, "PreventOrphanedHeader");

            using(new SuspendLayoutTransaction(this))
            {
                Controls.Clear();

                _editorLabel.TabStop = false;
                _editorLabel.Text = Resources.SmartPanels.Table.HeaderFooter;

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
        /// Raising OnComponentChanged with null member and values tells the host that the whole
        /// table changed. A table without a site has no service to ask, so the change goes
        /// unreported.
        /// </summary>
        private void OnValueChanged(object sender, EventArgs e)
        {
            if (_table == null || _table.Site == null)
                return;
            
            if (_table.Site.GetService(typeof(IComponentChangeService)) is IComponentChangeService cc)
                cc.OnComponentChanged(_table, null, null, null);
        }
    }
}
