/*
 * Adds a third typed editor, bound to DataSetName, to the name and tooltip panel. Because
 * base.InitializeComponent runs first, the new editor is added after the name and ToolTip
 * controls.
 */
using GrapeCity.ActiveReports.Design.Resources.SmartPanels;
using System;
using GrapeCity.ActiveReports.PageReportModel;
using ReportItem = GrapeCity.ActiveReports.PageReportModel.ReportItem;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal sealed class ReportItemNameTooltipDataSetNameEditor : ReportItemNameAndToolTipEditor
    {
        private TypedValueEditor _dataSetName;

        public ReportItemNameTooltipDataSetNameEditor(IServiceProvider serviceProvider, ReportItem reportItem) : base(serviceProvider, reportItem)
        {
        }

        protected override void InitializeComponent()
        {
            base.InitializeComponent();
            _dataSetName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, GrapeCity.ActiveReports.Design.Resources.SmartPanels.DataSet.DataSetNameLabelText, _component, "DataSetName");
            Controls.Add(_dataSetName);
        }
    }
}
