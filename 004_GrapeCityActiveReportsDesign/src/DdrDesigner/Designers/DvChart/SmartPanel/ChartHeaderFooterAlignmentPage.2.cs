/*
 * Builds a smart-panel page for the chart header or footer, chosen by isHeader. It holds
 * horizontal and vertical alignment editors bound to that item's text, plus a padding editor under
 * its own heading.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.PageReportModel.DV;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartHeaderFooterAlignmentPage : ChartPageBase
    {
        public ChartHeaderFooterAlignmentPage(DvChartDesigner designer, bool isHeader)
            : base(designer, "Alignment_Panel")
        {
            _IsHeader = isHeader;
            // _IsHeader is assigned first because InitializeComponent reads it to choose between
            // Header and Footer.
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            var item = _IsHeader ? ChartDesigner.Header : ChartDesigner.Footer;

            var componentProperty = ComponentProperty.Create(item.Text, "HAlign");
            _typedValueTitleHAlignment = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.HorizontalAlignmentLabel, componentProperty);
            var _componentProperty = ComponentProperty.Create(item.Text, "VAlign");
            _typedValueTitleVAlignment = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.VerticalAlignmentLabel, _componentProperty);

            _paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.PaddingGroupLabel };
            _paddingEditor = new PaddingEditControl(this.ServiceProvider, item.Padding);

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                _headingLabel.Text = DvChartSmartPanel.AlignmentPageHeading;
                this.Controls.Add(_headingLabel);
                this.Controls.Add(_typedValueTitleHAlignment);
                this.Controls.Add(_typedValueTitleVAlignment);
                this.Controls.Add(_paddingEditorLabel);
                this.Controls.Add(_paddingEditor);
            }
        }

        /// <summary>
        /// The context follows the same header-or-footer choice made at construction.
        /// </summary>
        public override Guid UserContext => _IsHeader ? SmartPanelContexts.DvChartHeaderAlignmentContext : SmartPanelContexts.DvChartFooterAlignmentContext;
    }
}
