/*
 * Edits the legend selected in the chart designer: its border, text font and background fill. For
 * Shape and Size legend types it also edits IconColor. All editors are stacked in one vertical
 * layout under a heading.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class ChartLegendAppearancePage : ChartPageBase
    {
        private ChildPanelHeadingLabel _headingLabel;
        private StyleFontEditor _styleFontEditor;
        private LineStyleEditor _styleBorderEditor;
        private StyleBackgroundFillEditor _styleFillEditor;

        public ChartLegendAppearancePage(DvChartDesigner dvDesigner) :
            base(dvDesigner, false, "Appearance_Panel")
        {
            InitializeComponent();
        }
        /// <summary>
        /// The selected item is cast to LegendSeriesDesigner, which throws if another item is
        /// selected. Legend types are compared by name, so only the Shape and Size types add the
        /// IconColor row.
        /// </summary>
        private void InitializeComponent()
        {
            var ld = ChartDesigner.SelectedItem;
            var type = ((LegendSeriesDesigner)ld).Component.LegendType.ToString();
            StyleDesignerEx legendDesignerTS = ((LegendSeriesDesigner)ld).TextStyle;
            LineStyleDesigner legendDesignerBorder = ((LegendSeriesDesigner)ld).Border;
            StyleDesigner legendDesignerBackgroundColor = ((LegendSeriesDesigner)ld).BackgroundColor;
            _headingLabel = new ChildPanelHeadingLabel(ServiceProvider) { Text = DvChartSmartPanel.AppearancePageHeading };
            _styleBorderEditor = new LineStyleEditor(ServiceProvider, legendDesignerBorder, DvChartSmartPanel.BorderGroupLabel);
            _styleFontEditor = new StyleFontEditor(ServiceProvider, legendDesignerTS, Chart, true, true, true);
            _styleFillEditor = new StyleBackgroundFillEditor(ServiceProvider, legendDesignerBackgroundColor, Chart, true);
            List<Control> list = new List<Control>()
            {
                _headingLabel,
                _styleBorderEditor,
                _styleFontEditor,
                _styleFillEditor
            };

            if (type == LegendSeriesType.Shape.ToString() || type == LegendSeriesType.Size.ToString())
            {
                var iconcolorinfo = new DesignerActionPanel.PropertyInfo()
                { Component = ld, Label = (DvChartSmartPanel.IconColorLabel), PropertyName = "IconColor" };
                list.Add(Row(1, iconcolorinfo));
            }

            using (new Controls.SuspendLayoutTransaction(this))
            {
                this.Controls.Clear();
                this.Controls.Add(Stack(true, list.ToArray()));
            }
        }
        #region Properties
        /// <summary>
        /// A single context serves this page, whatever the legend type.
        /// </summary>
        public override Guid UserContext
        {
            get
            {
                return ChartUserContexts.DvChartLegendAppearanceContext;
            }
        }
        #endregion
    }
}
