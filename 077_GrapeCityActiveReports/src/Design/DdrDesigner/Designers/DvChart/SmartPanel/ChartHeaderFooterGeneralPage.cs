/*
 * Edits the title text and height of the chart header or footer, as picked by the constructor
 * flag, through two typed value editors under a general heading. The flag also selects the context
 * from UserContext.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartHeaderFooterGeneralPage : ChartPageBase
    {
        private TypedValueEditor _typedValueChartTitle;
        private TypedValueEditor _typedValueHeight;
        private ChildPanelHeadingLabel _headingLabel;
        bool _IsHeader;
        #region Construction
        public ChartHeaderFooterGeneralPage(DvChartDesigner dvDesigner, bool IsHeader)
            : base(dvDesigner, "General_Panel")
        {
            // The flag is stored before InitializeComponent, which uses it to choose the sub-item.
            _IsHeader = IsHeader;
            InitializeComponent();
        }
        #endregion
        private void InitializeComponent()
        {
            var chartSubItemDesigner = _IsHeader ? ((DvChartDesigner)ChartDesigner).Header : ((DvChartDesigner)ChartDesigner).Footer;
            var p1 = ComponentProperty.Create(chartSubItemDesigner, nameof(HeaderFooterDesigner.Title));
            _typedValueChartTitle = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove,
            DvChartSmartPanel.TitleTextLabel, p1);

            var p2 = ComponentProperty.Create(chartSubItemDesigner, nameof(HeaderFooterDesigner.Height));
            _typedValueHeight = new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove,
                DvChartSmartPanel.HeightLabel, p2);
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            using (new Controls.SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = DvChartSmartPanel.GeneralPageHeading;
                this.Controls.Add(_headingLabel);
                this.Controls.Add(_typedValueChartTitle);
                this.Controls.Add(_typedValueHeight);
            }
        }
        public override Guid UserContext
        {
            get
            {
                return _IsHeader ? ChartUserContexts.DvChartHeaderGeneralContext : ChartUserContexts.DvChartFooterGeneralContext;
            }
        }
    }
}
