/*
 * Builds a colour editor over the chart's ChartCustomPaletteColors collection, passing the chart
 * and the property name, and docks it to fill the page.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
    /// <summary>
    /// Appearance page that edits the chart's custom palette colours under a heading label.
    /// </summary>
    internal class ChartCustomPaletteColorsPage : ChartPageBase
    {
        private CustomPaletteColorsCollectionEditor _colorEditor;

        public ChartCustomPaletteColorsPage(ChartDesigner designer): base(designer, nameof(ChartAppearanceSmartPanel.CustomPaletteColors_Panel))
        {
            InitializeComponent();
        }

        /// <summary>
        /// BringToFront puts the editor first in z-order, so WinForms docks the top label before it
        /// and the fill editor takes only the space below.
        /// </summary>
        public void InitializeComponent()
        {
            _colorEditor = new CustomPaletteColorsCollectionEditor(ServiceProvider,
                Chart.ChartCustomPaletteColors, Chart,
                nameof(GrapeCity.ActiveReports.PageReportModel.Chart.ChartCustomPaletteColors));

            var childPanelHeaderingLabel = new ChildPanelHeadingLabel(ServiceProvider);
            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                childPanelHeaderingLabel.Text = ChartAppearanceSmartPanel.ChartCustomPaletteColorsPageTitle;
                childPanelHeaderingLabel.Dock = DockStyle.Top;
                childPanelHeaderingLabel.TabIndex = 0;

                _colorEditor.Dock = DockStyle.Fill;

                Controls.Add(childPanelHeaderingLabel);
                Controls.Add(_colorEditor);
                _colorEditor.BringToFront();
            }
        }

        public override Guid UserContext => SmartPanelContexts.ChartSPAppearanceContext;
    }
}
