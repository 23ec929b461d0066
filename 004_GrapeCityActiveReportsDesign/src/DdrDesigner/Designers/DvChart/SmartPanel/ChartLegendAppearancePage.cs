/*
 * Builds the legend appearance page, with border, font and background-fill editors bound to the
 * selected legend's styles and stacked under a heading. An IconColor row is added only for Shape
 * or Size legends.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.DesignerActionPanel;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal partial class ChartLegendAppearancePage : ChartPageBase
    {
        public ChartLegendAppearancePage(DvChartDesigner chartDesigner)
            : base(chartDesigner, false, "Appearance_Panel")
        {
            InitializeComponent();
        }

        /// <summary>
        /// The legend type is compared by its enum name as a string.
        /// </summary>
        private void InitializeComponent()
        {
            var selectedItem = ChartDesigner.SelectedItem;
            var selectedType = ((LegendSeriesDesigner)selectedItem).Component.LegendType.ToString();

            var styleFont = ((LegendSeriesDesigner)selectedItem).TextStyle;
            var styleBorder = ((LegendSeriesDesigner)selectedItem).Border;
            var styleFill = ((LegendSeriesDesigner)selectedItem).BackgroundColor;

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
            {
                Text = DvChartSmartPanel.AppearancePageHeading
            };

            _styleBorderEditor = new LineStyleEditor(ServiceProvider, styleBorder, DvChartSmartPanel.BorderGroupLabel);
            _styleFontEditor = new StyleFontEditor(ServiceProvider, styleFont, Chart, true, true, true);
            _styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, styleFill, Chart, true, false);

            var list = new List<Control> { _headingLabel, _styleBorderEditor, _styleFontEditor, _styleFillEditor };
            if (selectedType == "Shape" || selectedType == "Size")
            {
                var iconColorProp = new PropertyInfo { Component = selectedItem, Label = DvChartSmartPanel.IconColorLabel, PropertyName = "IconColor" };
                list.Add(Row(1, iconColorProp));
            }

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(Stack(true, list.ToArray()));
            }
        }

        public override System.Guid UserContext => Win.Internal.SmartPanelContexts.DvChartLegendAppearanceContext;
    }
}
