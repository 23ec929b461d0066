/*
 * Hosts a row of line-appearance editors (style, color and width) bound to a component and wrapped
 * in a titled category. The constructor and RebindEditors take the same steps: store the
 * component, let the overridable CreateEditors build the grid from LineStyleComponent, then
 * replace the panel's children while layout is suspended. Subclasses change which object is
 * edited, and how the grid is arranged, by overriding those two members.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using Enumerable = System.Linq.Enumerable;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal class LineStyleEditor : DesignerActionContainer
    {
        protected object _component;
        protected string _groupTitle;

        public LineStyleEditor(IServiceProvider serviceProvider, object component, string titleText)
            : base(serviceProvider, false)
        {
            // Both fields must be set before CreateEditors runs, because it and LineStyleComponent
            // read them. Derived overrides are called from here, before their own constructor
            // bodies run.
            _groupTitle = titleText;
            _component = component;
            var container = Category(_groupTitle, this.Grid(CreateEditors(), true));
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                Controls.Add(container);
            }
        }

        /// <summary>
        /// Builds a fresh set of editors against the new component instead of updating the old
        /// ones. Controls.Clear removes the previous category.
        /// </summary>
        public void RebindEditors(object component)
        {
            _component = component;
            var container = Category(_groupTitle, this.Grid(CreateEditors(), true));
            using (new SuspendLayoutTransaction(this, true))
            {
                Controls.Clear();
                Controls.Add(container);
            }
        }

        /// <summary>
        /// Defaults to the stored component; overrides can return a sub-object of it instead.
        /// </summary>
        protected virtual object LineStyleComponent
        {
            get
            {
                return this._component;
            }
        }

        protected virtual Control[,] CreateEditors()
        {
            var lineStyleComponent = LineStyleComponent;
            var cpStyle = ComponentProperty.Create(lineStyleComponent, "Style");
            var styleEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.LineStyleLabel, cpStyle);

            // nameof(Color) and nameof(Width) only produce the property names "Color" and "Width".
            var cpColor = ComponentProperty.Create(lineStyleComponent, nameof(Color));
            var colorEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.LineColorLabel, cpColor);

            var cpWidth = ComponentProperty.Create(lineStyleComponent, nameof(Width));
            var widthEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.WidthLabel, cpWidth);

            var items = new Control[,] {
                { styleEditor, colorEditor, widthEditor }
            };

            // When the bound designer exposes a LinePosition property (matched ignoring case),
            // that editor takes the third cell, so the width editor is left out of the grid.
            if (lineStyleComponent is ItemDesignerBase designer && designer.GetProperties().Find("LinePosition", true) != null)
            {
                var cpLinePosition = ComponentProperty.Create(lineStyleComponent, "LinePosition");
                var linePositionEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.LinePositionLabel, cpLinePosition);
                items[0, 2] = linePositionEditor;
            }
            return items;
        }
    }
}
