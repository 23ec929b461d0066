/*
 * Extends the base line-style editor for plot configurations: the line style edited is the plot's
 * BarLineStyle, and the editor grid gains a toggle for the BarLines property. CreateEditors builds
 * that toggle, takes the first row of the base editors, and reflows those three cells plus the
 * toggle into two rows of two.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal sealed class PlotLineStyleEditor : LineStyleEditor
    {
        public PlotLineStyleEditor(IServiceProvider serviceProvider, PlotConfigDesigner component, string propName)
            : base(serviceProvider, component, propName)
        {
        }

        /// <summary>
        /// The cast holds because the constructor accepts only a PlotConfigDesigner as the
        /// component.
        /// </summary>
        protected override object LineStyleComponent => ((PlotConfigDesigner)_component).BarLineStyle;

        protected override Control[,] CreateEditors()
        {
            var barLines = ComponentProperty.Create(_component, "BarLines");
            var showBarLinesEdit = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ShowBarLinesLabel, barLines)
            {
                Margin = Padding.Empty
            };
            showBarLinesEdit.BottomControl.Margin = Padding.Empty;
            var baseResult = base.CreateEditors();
            // Only row 0 of the base grid is read; its third cell moves down to start the second
            // row, next to the bar-lines toggle.
            var result = new Control[2, 2]
            {
                { baseResult[0, 0], baseResult[0, 1] },
                { baseResult[0, 2], showBarLinesEdit }
            };
            return result;
        }
    }
}
