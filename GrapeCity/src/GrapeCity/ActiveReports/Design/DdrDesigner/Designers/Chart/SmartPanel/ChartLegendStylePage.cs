/*
 * Builds the legend's style page for the chart smart panel. Font, border and fill editors all edit
 * the legend's style through one StyleDesigner, shown under a heading. Their enabled state follows
 * the legend's Visible flag. That state is set once after construction and set again each time the
 * page's visibility changes.
 */
using System;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    using StyleFontEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleFontEditor;
    /// <summary>
    /// The page used to display the style panel on Smart Panel for legend.
    /// </summary>
    internal class ChartLegendStylePage : ChartPageBase
    {
        #region Private Member Variables
        private StyleFontEditor _styleFontEditor;
        private StyleBorderEditor _styleBorderEditor;
        private StyleBackgroundFillEditor _styleFillEditor;
        /// <summary>
        /// Shows the same LegendStyleTitle text as the Style entry on the legend menu page.
        /// </summary>
        private ChildPanelHeadingLabel _headingLabel;
        #endregion

        #region Ctors
        public ChartLegendStylePage(ChartDesigner designer)
            : base(designer, "Style_Panel")
        {
            InitializeComponent();
            // Must run after InitializeComponent, because UpdateUI uses the three editors it
            // creates.
            UpdateUI();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initializes style editors.
        /// </summary>
        private void InitializeComponent()
        {
            StyleDesigner legendStyleDesigner = new StyleDesigner(Chart.Legend.Style, Chart) { Site=Chart.Site};

            _styleBorderEditor =
                new StyleBorderEditor(ServiceProvider, legendStyleDesigner, Chart);
            _styleFillEditor =
                new StyleBackgroundFillEditor(ServiceProvider, legendStyleDesigner, Chart);
            _styleFontEditor =
                new StyleFontEditor(ServiceProvider, legendStyleDesigner, Chart);
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                _headingLabel.Text = ChartLegendSmartPanel.LegendStyleTitle;
                Controls.Add(_headingLabel);
                Controls.Add(_styleFontEditor);
                Controls.Add(_styleBorderEditor);
                Controls.Add(_styleFillEditor);
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // The legend may have been hidden on the General page, so the enabled state is
            // recomputed each time this page is shown.
            UpdateUI();
        }

        /// <summary>
        /// Reads Chart.Legend.Visible from the model rather than from the General page's checkbox
        /// editor.
        /// </summary>
        private void UpdateUI()
        {
            // Style editors stay disabled while the legend is hidden.
            _styleFontEditor.Enabled = Chart.Legend.Visible;
            _styleBorderEditor.Enabled = Chart.Legend.Visible;
            _styleFillEditor.Enabled = Chart.Legend.Visible;
        }
        #endregion    // Private Methods

        #region Public Properties
        public override Guid UserContext => SmartPanelContexts.ChartLegendSPStyleContext;
        #endregion    // Public Properties
    }
}
