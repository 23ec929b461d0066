/*
 * Edits the horizontal and vertical alignment of the chart header's or footer's Text designer,
 * plus that sub-item's padding, under one heading. The constructor flag picks header or footer,
 * both for the bound designer and for UserContext.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartHeaderFooterAlignmentPage : ChartPageBase
    {
        private TypedValueEditor _typedValueTitleHAlignment;
        private TypedValueEditor _typedValueTitleVAlignment;
        private ChildPanelHeadingLabel _headingLabel;
        private PaddingEditControl _paddingEditor;
        private ControlGroupHeadingLabel _paddingEditorLabel;
        private bool _IsHeader = false;
        public ChartHeaderFooterAlignmentPage(DvChartDesigner chart, bool IsHeader)
            : base(chart, "Alignment_Panel")
        {
            // This must be set before InitializeComponent, which reads it to pick Header or
            // Footer.
            _IsHeader = IsHeader;
            InitializeComponent();
        }

        void InitializeComponent()
        {
            var chartSubItemDesigner = _IsHeader ? ((DvChartDesigner)ChartDesigner).Header : ((DvChartDesigner)ChartDesigner).Footer;
            var horizontalp = ComponentProperty.Create(chartSubItemDesigner.Text, nameof(TextDesigner.HAlign));
            _typedValueTitleHAlignment = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
            DvChartSmartPanel.HorizontalAlignmentLabel, horizontalp);

            var verticalp = ComponentProperty.Create(chartSubItemDesigner.Text, nameof(TextDesigner.VAlign));
            _typedValueTitleVAlignment = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
            DvChartSmartPanel.VerticalAlignmentLabel, verticalp);

            _paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.PaddingGroupLabel };
            _paddingEditor = new PaddingEditControl(ServiceProvider, chartSubItemDesigner.Padding);

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            using (new Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = DvChartSmartPanel.AlignmentPageHeading;
                this.Controls.Add(_headingLabel);
                this.Controls.Add(_typedValueTitleHAlignment);
                this.Controls.Add(_typedValueTitleVAlignment);
                this.Controls.Add(_paddingEditorLabel);
                this.Controls.Add(_paddingEditor);
            }
        }

        public override Guid UserContext
        {
            get
            {
                return _IsHeader ? ChartUserContexts.DvChartHeaderAlignmentContext : ChartUserContexts.DvChartFooterAlignmentContext;
            }
        }
    }
}
