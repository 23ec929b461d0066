/*
 * Provides smart-panel editors for chart line styling and for relative sizing. LineStyleEditor
 * builds a grid of property editors from the object returned by LineStyleComponent and wraps it in
 * a labelled category. Because its constructor calls the virtual CreateEditors, a subclass
 * override runs before that subclass's own constructor body. PlotLineStyleEditor points the style
 * editors at the plot's BarLineStyle and adds a BarLines editor bound to the plot itself.
 * RelativeSizeEditor adds Height and Width editors only when the component exposes a Height
 * property, always adds MaxHeight and MaxWidth, and lays them out again on every resize.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using Control = System.Windows.Forms.Control;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class LineStyleEditor : DesignerActionContainer
    {
        /// <summary>
        /// The designer object passed in; subclasses may edit a different object derived from it
        /// through LineStyleComponent.
        /// </summary>
        protected readonly object _component;

        public LineStyleEditor(IServiceProvider serviceProvider, object component, string label) : base(serviceProvider, false)
        {
            _component = component;

            // Editors are built once, here; the panel then holds only the category control that
            // wraps them.
            Control categoryControl = Category(label, Grid(CreateEditors(), true));

            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                Controls.Add(categoryControl);
            }
        }

        /// <summary>
        /// Overridable source of the Style, Color and Width properties; by default it is the
        /// component itself.
        /// </summary>
        protected virtual object LineStyleComponent => _component;

        protected virtual Control[,] CreateEditors()
        {
            var component = LineStyleComponent;

            var styleProperty = ComponentProperty.Create(component, "Style");
            var style = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.LineStyleLabel, styleProperty);

            var colorProperty = ComponentProperty.Create(component, "Color");
            var color = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.LineColorLabel, colorProperty);

            var widthProperty = ComponentProperty.Create(component, "Width");
            var width = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.WidthLabel, widthProperty);

            Control[,] result = {
                { style, color },
                { width, null }
            };

            // The cell at row 1, column 1 stays null unless the component is an ItemDesignerBase
            // whose properties include LinePosition.
            if ((component as ItemDesignerBase)?.GetProperties().Find("LinePosition", true) != null)
            {
                var linePositionProperty = ComponentProperty.Create(component, "LinePosition");
                var linePosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.LinePositionLabel, linePositionProperty);
                result[1, 1] = linePosition;
            }
            return result;
        }
    }

    internal sealed class PlotLineStyleEditor : LineStyleEditor
    {
        public PlotLineStyleEditor(IServiceProvider serviceProvider, PlotConfigDesigner component, string label) : base(serviceProvider, component, label) { }

        /// <summary>
        /// Style, color and width are read from the plot's BarLineStyle, while BarLines is read
        /// from the plot itself.
        /// </summary>
        protected override object LineStyleComponent => ((PlotConfigDesigner)_component).BarLineStyle;

        protected override Control[,] CreateEditors()
        {
            var barLinesProperty = ComponentProperty.Create(_component, "BarLines");
            var barLines = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.ShowBarLinesLabel, barLinesProperty)
            {
                Margin = Padding.Empty
            };
            barLines.BottomControl.Margin = Padding.Empty;

            var result = base.CreateEditors();
            // Moves the base grid's style editor to the bottom-right cell, replacing whatever the
            // base put there, and puts BarLines in the top-left cell. The result is BarLines and
            // Color on the first row, then Width and Style.
            result[1, 1] = result[0, 0];
            result[0, 0] = barLines;

            return result;
        }
    }

    internal sealed class RelativeSizeEditor : DesignerActionContainer
    {
        private readonly TypedValueEditor _MaxHeightEditor;
        private readonly TypedValueEditor _MaxWidthEditor;
        private readonly TypedValueEditor _HeightEditor;
        private readonly TypedValueEditor _WidthEditor;

        public RelativeSizeEditor(IServiceProvider serviceProvider, object component) : base(serviceProvider, false)
        {
            // Height and Width editors exist only for an ItemDesignerBase that exposes Height.
            // Otherwise both fields stay null, which ArrangeItems checks before choosing a layout.
            if (component is ItemDesignerBase itemDesignerBase && itemDesignerBase.GetProperties().Find("Height", true) != null)
            {
                _HeightEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.HeightLabel, component, "Height");
                _WidthEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.WidthLabel, component, "Width");

                Controls.Add(_HeightEditor);
                Controls.Add(_WidthEditor);
            }

            _MaxHeightEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.MaxHeightLabel, component, "MaxHeight");
            _MaxWidthEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.MaxWidthLabel, component, "MaxWidth");
            Controls.Add(_MaxHeightEditor);
            Controls.Add(_MaxWidthEditor);
            // Called once here and again from OnResize, because every position and width depends
            // on the current Width.
            ArrangeItems();
        }

        private void ArrangeItems()
        {
            if (_HeightEditor != null)
            {
                var gutter = LayoutUtils.GetGutter(ControlRendering, _HeightEditor, _WidthEditor);
                _HeightEditor.Top = 0;
                // Two equal columns share the width around the gutter. For example, Width 300 and
                // gutter 10 make each editor 145 wide, with the right column starting at 155.
                _HeightEditor.Width = Width / 2 - gutter / 2;
                _HeightEditor.Left = 0;

                _WidthEditor.Top = 0;
                _WidthEditor.Width = Width / 2 - gutter / 2;
                _WidthEditor.Left = Width / 2 + gutter / 2;

                _MaxHeightEditor.Top = _WidthEditor.Bottom;
                _MaxHeightEditor.Width = Width / 2 - gutter / 2;
                _MaxHeightEditor.Left = 0;

                _MaxWidthEditor.Top = _WidthEditor.Bottom;
                _MaxWidthEditor.Width = Width / 2 - gutter / 2;
                _MaxWidthEditor.Left = Width / 2 + gutter / 2;
            }
            else
            {
                var gutter = LayoutUtils.GetGutter(ControlRendering, _MaxHeightEditor, _MaxWidthEditor);
                _MaxHeightEditor.Top = 0;
                _MaxHeightEditor.Width = Width / 2 - gutter / 2;
                _MaxHeightEditor.Left = 0;

                _MaxWidthEditor.Top = 0;
                _MaxWidthEditor.Width = Width / 2 - gutter / 2;
                _MaxWidthEditor.Left = Width / 2 + gutter / 2;
            }
            // Height tracks the last row, so the panel is one row tall without the Height and
            // Width editors and two rows tall with them.
            Height = _MaxWidthEditor.Bottom;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Without this call the editors would keep the widths computed for the previous size.
            ArrangeItems();
        }
    }
}
