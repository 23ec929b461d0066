/*
 * Edits the font style of the chart header's or footer's text, as picked by the constructor flag,
 * under a font heading. The flag also decides which context UserContext returns.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartHeaderFooterFontPage : ChartPageBase
    {
        private StyleFontEditor _styleFontEditor;
        private ChildPanelHeadingLabel _headingLabel;
        private bool _IsHeader;
        #region Construction
        public ChartHeaderFooterFontPage(DvChartDesigner dvDesigner, bool IsHeader)
            : base(dvDesigner, "Font_Panel")
        {
            // This must be set before InitializeComponent, which reads it to select Header or
            // Footer.
            _IsHeader = IsHeader;
            InitializeComponent();
        }
        #endregion

        private void InitializeComponent()
        {
            var chartSubItemDesigner = _IsHeader ? ((DvChartDesigner)ChartDesigner).Header : ((DvChartDesigner)ChartDesigner).Footer;
            this._styleFontEditor = new StyleFontEditor(this.ServiceProvider, chartSubItemDesigner.Text.Style, this.Chart, true, true, false);
            this._headingLabel = new ChildPanelHeadingLabel(this.ServiceProvider);
            using (new Controls.SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this._headingLabel.Text = DvChartSmartPanel.FontPageHeading;
                this.Controls.Add(this._headingLabel);
                this.Controls.Add(this._styleFontEditor);
            }
        }
        #region Properties
        public override Guid UserContext
        {
            get
            {
                return _IsHeader ? ChartUserContexts.DvChartHeaderFontContext : ChartUserContexts.DvChartFooterFontContext;
            }
        }
        #endregion
    }
}
