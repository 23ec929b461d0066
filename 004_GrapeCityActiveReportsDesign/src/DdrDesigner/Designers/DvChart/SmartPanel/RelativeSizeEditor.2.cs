/*
 * Builds and lays out size editors for a chart designer: MaxHeight and MaxWidth always, plus
 * Height and Width when the designer is an ItemDesignerBase exposing a Height property. The
 * editors sit in two equal columns split by a gutter, one pair per row. ArrangeItems runs at the
 * end of construction and on every resize, so the columns track the current width and the
 * container's height always fits the last row.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal sealed partial class RelativeSizeEditor : DesignerActionContainer
    {
        public RelativeSizeEditor(IServiceProvider serviceProvider, object designer)
            : base(serviceProvider, false)
        {
            var width = designer as ItemDesignerBase;
            // The Height and Width editors are created together or not at all, so ArrangeItems can
            // test just one of them.
            if (width != null && width.GetProperties().Find("Height", true) != null)
            {
                _HeightEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.HeightLabel, designer, "Height");
                _WidthEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.WidthLabel, designer, "Width");
                Controls.Add(_HeightEditor);
                Controls.Add(_WidthEditor);
            }
            _MaxHeightEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.MaxHeightLabel, designer, "MaxHeight");
            _MaxWidthEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.MaxWidthLabel, designer, "MaxWidth");
            Controls.Add(_MaxHeightEditor);
            Controls.Add(_MaxWidthEditor);

            ArrangeItems();
        }

        private void ArrangeItems()
        {
            if (_HeightEditor != null)
            {
                // Worked example: Width 200 and gutter 10 give each column (200/2)-(10/2)=95
                // pixels, with the right column starting at 105, so 10 pixels separate them;
                // integer division drops the remainder for odd values.
                var gutter = ControlRendering.GetGutter(_HeightEditor, _WidthEditor);
                _HeightEditor.Top = 0;
                _HeightEditor.Width = (Width / 2) - (gutter / 2);
                _HeightEditor.Left = 0;

                _WidthEditor.Top = 0;
                _WidthEditor.Width = (Width / 2) - (gutter / 2);
                _WidthEditor.Left = (Width / 2) + (gutter / 2);

                // The max-size row starts at the bottom of the Height/Width row.
                _MaxHeightEditor.Top = _WidthEditor.Bottom;
                _MaxHeightEditor.Width = (Width / 2) - (gutter / 2);
                _MaxHeightEditor.Left = 0;

                _MaxWidthEditor.Top = _WidthEditor.Bottom;
                _MaxWidthEditor.Width = (Width / 2) - (gutter / 2);
                _MaxWidthEditor.Left = (Width / 2) + (gutter / 2);
            }
            else
            {
                // Without Height/Width the max-size pair forms the only row, placed at the top.
                var gutter = ControlRendering.GetGutter(_MaxHeightEditor, _MaxWidthEditor);
                _MaxHeightEditor.Top = 0;
                _MaxHeightEditor.Width = (Width / 2) - (gutter / 2);
                _MaxHeightEditor.Left = 0;

                _MaxWidthEditor.Top = 0;
                _MaxWidthEditor.Width = (Width / 2) - (gutter / 2);
                _MaxWidthEditor.Left = (Width / 2) + (gutter / 2);
            }
            // Height follows the bottom of the last row laid out, so the container grows or
            // shrinks to fit one or two rows.
            Height = _MaxWidthEditor.Bottom;
        }

        protected override void OnResize(EventArgs e)
        {
            // The base handler runs first so Width already holds the new size when the editors are
            // repositioned.
            base.OnResize(e);
            ArrangeItems();
        }
    }
}
