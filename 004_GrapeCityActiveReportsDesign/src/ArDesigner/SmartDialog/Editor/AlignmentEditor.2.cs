/*
 * Builds a designer panel of value editors for a control's text alignment and wrap-mode
 * properties, laid out in a two-column grid. The constructor creates vertical and horizontal
 * alignment editors only when asked, a justify-method editor only alongside them, and always a
 * wrap-mode editor, then arranges them. ArrangeItems recomputes positions and the panel height on
 * every resize. The justify editor is enabled only while the horizontal alignment value's text
 * contains "Justify".
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
    internal sealed partial class AlignmentEditor : DesignerActionContainer
    {

        /// <summary>
        /// Initializes a new instance  of the <see cref="AlignmentEditor"/> class using the specified values.
        /// </summary>
        /// <param name="provider"><see cref="IServiceProvider"/> </param>
        /// <param name="control">The selected control.</param>
        /// <param name="htmlproperty">Horizontal alignment property name.</param>
        /// <param name="verticalproperty">Vertical alignment property name.</param>
        /// <param name="showvaligndialog">show vertical align or not.</param>
        /// <param name="showjustifydialog">show justified align or not.</param>
        public AlignmentEditor(IServiceProvider provider, object control, string htmlproperty, string verticalproperty, bool showvaligndialog, bool showjustifydialog) : base(provider, false)
        {

            // The justify editor is created only inside this branch, so when showvaligndialog is
            // false, showjustifydialog has no effect.
            if (showvaligndialog)
            {
                this._verticalAlignmentEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.VerticalAlignmentLabel, control, verticalproperty);
                this._horizontalAlignmentEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.HorizontalAlignmentLabel, control, htmlproperty);
                // Subscribing lets later horizontal alignment changes update whether the justify
                // editor is enabled.
                this._horizontalAlignmentEditor.ValueChanged += this.OnHorizontalAlignmentValueChanged;
                this.Controls.Add(_verticalAlignmentEditor);
                this.Controls.Add(_horizontalAlignmentEditor);
                //Add JUSTIFY editor.
                if (showjustifydialog)
                {
                    this._justifyMethodEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.JustifyMethodLabel, control, "TextJustify");
                    // Called with null arguments to set the justify editor's initial enabled state
                    // from the current horizontal value, since the handler ignores sender and e.
                    // It must run after the justify editor is assigned, because the handler
                    // returns early while that field is null.
                    OnHorizontalAlignmentValueChanged(null, null);
                    this.Controls.Add(this._justifyMethodEditor);
                }
            }
            // The wrap-mode editor is created in every case, so ArrangeItems uses it without a
            // null check.
            this._wrapmodeEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, CommonSmartPanel.WrapMode, control, "WrapMode");
            this.Controls.Add(this._wrapmodeEditor);
            ArrangeItems();
        }

        private void ArrangeItems()
        {
            if (this._verticalAlignmentEditor != null && _horizontalAlignmentEditor != null)
            {
                // Each column gets half the width minus half the gutter: with Width 200 and gutter
                // 10, the vertical editor spans 0 to 95 and the horizontal editor spans 105 to
                // 200.
                int gutter = LayoutUtils.GetGutter(ControlRendering, _verticalAlignmentEditor, _horizontalAlignmentEditor);
                _verticalAlignmentEditor.Top = 0;
                _verticalAlignmentEditor.Width = Width / 2 - gutter / 2;
                _verticalAlignmentEditor.Left = 0;
                _horizontalAlignmentEditor.Top = 0;
                _horizontalAlignmentEditor.Width = Width / 2 - gutter / 2;
                _horizontalAlignmentEditor.Left = Width / 2 + gutter / 2;
            }
            // justify editor always near horisontal alignment editor
            if (_horizontalAlignmentEditor != null && _justifyMethodEditor != null)
            {
                // The second row puts justify on the left and wrap mode on the right, both
                // directly below the horizontal editor.
                int gutter = LayoutUtils.GetGutter(ControlRendering, _justifyMethodEditor, _wrapmodeEditor);
                _justifyMethodEditor.Top = _horizontalAlignmentEditor.Bottom;
                _justifyMethodEditor.Width = Width / 2 - gutter / 2;
                _justifyMethodEditor.Left = 0;
                _wrapmodeEditor.Top = _horizontalAlignmentEditor.Bottom;
                _wrapmodeEditor.Width = Width / 2 - gutter / 2;
                _wrapmodeEditor.Left = Width / 2 + gutter / 2;
            }
            else
            {
                // Without a justify editor, wrap mode spans the full width, at the top when there
                // are no alignment editors and otherwise below the first row.
                _wrapmodeEditor.Top = _verticalAlignmentEditor == null ? 0 : _verticalAlignmentEditor.Bottom;
                _wrapmodeEditor.Width = Width;
                _wrapmodeEditor.Left = 0;
            }
            // The panel height follows the wrap-mode editor, which is always in the last row, so
            // the container fits its content.
            Height = _wrapmodeEditor.Bottom;
        }
        private void OnHorizontalAlignmentValueChanged(object sender, EventArgs e)
        {
            if (_horizontalAlignmentEditor == null || _justifyMethodEditor == null) return;
            // This is a substring test on the value's string form, so any value whose text
            // contains "Justify" enables the editor.
            _justifyMethodEditor.Enabled = _horizontalAlignmentEditor.ComponentProperty.GetValue().ToString().Contains("Justify");
        }
        protected override void OnResize(EventArgs e)
        {
            // The base handler runs first, and the layout is then recomputed against the new
            // Width.
            base.OnResize(e);
            ArrangeItems();
        }
    }
}
