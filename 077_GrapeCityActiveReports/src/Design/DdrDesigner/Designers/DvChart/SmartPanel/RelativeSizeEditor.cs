/*
 * Edits a chart element's size limits, MaxHeight and MaxWidth, plus Height and Width when the
 * component is a designer that exposes Height. The constructor adds the editors, and ArrangeItems
 * positions them by hand in two equal columns. OnResize repeats the layout so the columns follow
 * the panel width. Each layout pass also sets the panel height to fit the editors.
 */
using System;
using System.Linq;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using Enumerable = System.Linq.Enumerable;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
    internal sealed class RelativeSizeEditor : DesignerActionContainer
    {
        readonly TypedValueEditor _MaxHeightEditor;
        readonly TypedValueEditor _MaxWidthEditor;
        readonly TypedValueEditor _HeightEditor;
        readonly TypedValueEditor _WidthEditor;

        public RelativeSizeEditor(IServiceProvider serviceProvider, object component)
            : base(serviceProvider, false)
        {
            // Find is told to ignore case. The Height and Width editors are created together, so
            // they are either both null or both set.
            if (component is ItemDesignerBase designer && designer.GetProperties().Find(nameof(Height), true) != null)
            {
                _HeightEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.HeightLabel, component, nameof(Height));
                _WidthEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.WidthLabel, component, nameof(Width));
                Controls.Add(_HeightEditor);
                Controls.Add(_WidthEditor);
            }
            _MaxHeightEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.MaxHeightLabel, component, "MaxHeight");
            _MaxWidthEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.MaxWidthLabel, component, "MaxWidth");
            Controls.Add(_MaxHeightEditor);
            Controls.Add(_MaxWidthEditor);
            ArrangeItems();
        }

        /// <summary>
        /// Splits the panel width into two columns separated by a gutter. For a width of 200 and a
        /// gutter of 9, each column is 200/2 - 9/2 = 96 wide (integer division), and the right
        /// column starts at 100 + 4 = 104.
        /// </summary>
        void ArrangeItems()
        {
            // When the Height and Width editors are present, they take the first row and the limit
            // editors move to a second row below them. Otherwise the limit editors occupy the only
            // row.
            if (_HeightEditor != null)
            {
                int gutter = LayoutUtils.GetGutter(ControlRendering, _HeightEditor, _WidthEditor);
                this._HeightEditor.Top = 0;
                this._HeightEditor.Width = this.Width / 2 - gutter / 2;
                this._HeightEditor.Left = 0;
                this._WidthEditor.Top = 0;
                this._WidthEditor.Width = this.Width / 2 - gutter / 2;
                this._WidthEditor.Left = this.Width / 2 + gutter / 2;
                this._MaxHeightEditor.Top = this._WidthEditor.Bottom;
                this._MaxHeightEditor.Width = this.Width / 2 - gutter / 2;
                this._MaxHeightEditor.Left = 0;
                this._MaxWidthEditor.Top = this._WidthEditor.Bottom;
                this._MaxWidthEditor.Width = this.Width / 2 - gutter / 2;
                this._MaxWidthEditor.Left = this.Width / 2 + gutter / 2;
            }
            else
            {
                int gutter = LayoutUtils.GetGutter(ControlRendering, this._MaxHeightEditor, this._MaxWidthEditor);
                this._MaxHeightEditor.Top = 0;
                this._MaxHeightEditor.Width = this.Width / 2 - gutter / 2;
                this._MaxHeightEditor.Left = 0;
                this._MaxWidthEditor.Top = 0;
                this._MaxWidthEditor.Width = this.Width / 2 - gutter / 2;
                this._MaxWidthEditor.Left = this.Width / 2 + gutter / 2;
            }
            // MaxWidthEditor is on the last row in both branches, so its bottom edge is the
            // content height.
            this.Height = _MaxWidthEditor.Bottom;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Running the layout after the base handler keeps the column widths in step with the
            // new size.
            this.ArrangeItems();
        }
    }
}
