/*
 * Builds the appearance page for the legend selected in the chart designer. The text style, border
 * and background designers come from either a page-level or a chart-level legend designer. Border,
 * font and fill editors are bound to those designers, an icon color row is added for some legend
 * types, and everything is stacked into one container that becomes the page's only control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    using StyleFontEditor = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls.StyleFontEditor;
    /// <summary>
    /// Smart panel page that edits the border, font and fill of a chart legend.
    /// </summary>
    internal class ChartLegendAppearancePage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private StyleFontEditor _styleFontEditor;
        private LineStyleEditor _styleBorderEditor;
        private StyleBackgroundFillEditor _styleFillEditor;

        public ChartLegendAppearancePage(DvChartDesigner chartDesigner, bool isPageLevel)
            : base(chartDesigner, false, "Appearance_Panel")
        {
            // The selected item is cast to GlobalLegendDesigner when isPageLevel is true and to
            // LegendDesigner otherwise; a mismatch throws an invalid cast.
            InitializeComponent(isPageLevel);
        }

        /// <summary>
        /// optionType is the chart-level legend component's Type as text, and page-level legends
        /// get an empty string. As a result, only chart-level legends whose type is Shape or Size
        /// get the extra IconColor row. For example, a Size legend stacks five controls instead of
        /// four.
        /// </summary>
        private void InitializeComponent(bool isPageLevel)
        {
            IComponent selectedItem = ChartDesigner.SelectedItem;
            string optionType = isPageLevel ? string.Empty : ((LegendDesigner)selectedItem).Component.Type.ToString();  
            var designerStyle = isPageLevel ? ((GlobalLegendDesigner)selectedItem).TextStyle : ((LegendDesigner)selectedItem).TextStyle;
            LineStyleDesigner linedesigner = isPageLevel ? ((GlobalLegendDesigner)selectedItem).Border : ((LegendDesigner)selectedItem).Border;
            StyleDesigner colordesigner = isPageLevel ? ((GlobalLegendDesigner)selectedItem).BackgroundColor : ((LegendDesigner)selectedItem).BackgroundColor;

            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.AppearancePageHeading };

            _styleBorderEditor = new LineStyleEditor(ServiceProvider, linedesigner, DvChartSmartPanel.BorderGroupLabel);
            _styleFontEditor = new StyleFontEditor(ServiceProvider, designerStyle, Chart, true, true, true);
            _styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, colordesigner, Chart, true, false);

            var controlsList = new List<Control> { _headingLabel, _styleBorderEditor, _styleFontEditor, _styleFillEditor };

            if (optionType == "Shape" || optionType == "Size")
            {
                var iconColor = new DesignerActionPanel.PropertyInfo { Component = selectedItem, Label = DvChartSmartPanel.IconColorLabel, PropertyName = "IconColor" };
                controlsList.Add(Row(1, iconColor));
            }

            using (new SuspendLayoutTransaction(this))
            {
                Controls.Clear();
                Controls.Add(Stack(true, controlsList.ToArray()));
            }
        }

        public override Guid UserContext
        {
            get
            {
                // One context covers both page-level and chart-level legend appearance.
                return SmartPanelContexts.DvChartLegendAppearanceContext;
            }
        }
    }
}
