/*
 * Specializes the line-style panel for the bar lines of a plot. The style, color and width editors
 * bind to the designer's BarLineStyle, while an extra editor toggles the BarLines property on the
 * designer itself. The base class's one-row grid is rearranged into two rows of two cells.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

using Enumerable = System.Linq.Enumerable;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal sealed class PlotLineStyleEditor : LineStyleEditor
    {
        public PlotLineStyleEditor(IServiceProvider serviceProvider, PlotConfigDesigner component, string titleText)
            : base(serviceProvider, component, titleText)
        {
        }

        protected override object LineStyleComponent
        {
            get
            {
                return ((PlotConfigDesigner)this._component).BarLineStyle;
            }
        }
        protected override Control[,] CreateEditors()
        {
            // Bound to _component rather than LineStyleComponent, because BarLines belongs to the
            // designer and not to its line style.
            var cpVisible = ComponentProperty.Create(_component, nameof(PlotConfigDesigner.BarLines));
            var visibleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ShowBarLinesLabel, cpVisible) { Margin = Padding.Empty };
            visibleEditor.BottomControl.Margin = Padding.Empty;

            var items = base.CreateEditors();

            // Row one holds the toggle and the color editor. Row two holds the base third cell
            // (width, or line position when present) and the style editor.
            return new Control[,]
            {
                {visibleEditor, items[0,1] },
                { items[0,2], items[0, 0] },
            };
        }
    }
}
