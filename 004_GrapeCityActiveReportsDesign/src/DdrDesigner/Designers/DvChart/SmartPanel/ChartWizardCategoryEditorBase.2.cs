/*
 * Base for the category editors. It holds a heading label plus a field editor and a sort editor.
 * On every resize it lays them out with the label across the top and the two editors side by side
 * beneath it. Subclasses create _fieldValue and _sort; until _fieldValue exists, resizing arranges
 * nothing.
 */
using System;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    class ChartWizardCategoryEditorBase : ChartWizardFieldEditorBase
    {
        protected ControlGroupHeadingLabel _label;
        protected TypedValueEditor _fieldValue;
        protected TypedValueEditor _sort;

        public ChartWizardCategoryEditorBase(IServiceProvider serviceProvider, DvChartDesigner chartDesigner, string categoryLabel)
            : base(serviceProvider, chartDesigner)
        {
            _label = new ControlGroupHeadingLabel(ServiceProvider) { Text = categoryLabel };
        }

        protected virtual void ArrangeItems()
        {
            if (_fieldValue != null)
            {
                int indention = LayoutUtils.GetIndention(ControlRendering, _label);
                int gutter = LayoutUtils.GetGutter(ControlRendering, _fieldValue, _sort);
                _label.Top = 0;
                _label.Width = Width;
                _label.Left = indention;
                _fieldValue.Top = _label.Bottom;
                // Example: with Width 400, gutter 10 and indention 20, each editor is 200-5-10=185
                // wide. The field editor spans 20..205, and the sort editor starts at 200+5+10=215
                // and ends at 400, leaving exactly the gutter between them.
                _fieldValue.Width = Width / 2 - (gutter / 2) - indention / 2;
                _fieldValue.Left = indention;
                _sort.Top = _label.Bottom;
                _sort.Width = Width / 2 - (gutter / 2) - indention / 2;
                _sort.Left = Width / 2 + (gutter / 2) + indention / 2;
                // The panel height ends at the editor row, which sits directly below the label.
                Height = _fieldValue.Bottom;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeItems();
        }
    }
}
