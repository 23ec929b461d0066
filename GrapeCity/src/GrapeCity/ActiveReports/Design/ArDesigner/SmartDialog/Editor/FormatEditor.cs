/*
 * Builds a small smart-panel editor for an ARControl's MultiLine flag and, when requested, its
 * LineSpacing and CharacterSpacing, each bound through a TypedValueEditor. The spacing editors
 * exist only when showLineCharSpacing is true, and every later step checks that flag before
 * touching them. ArrangeItems places the spacing pair side by side above the multiline editor and
 * fits the panel's height to the content. It runs once after construction and again on every
 * resize.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Editor
{
    internal sealed class FormatEditor : DesignerActionContainer
    {
        private readonly GrapeCity.ActiveReports.SectionReportModel.ARControl _arControl;

        private readonly TypedValueEditor _lineSpacingEditor;
        private readonly TypedValueEditor _characterSpacingEditor;
        private readonly TypedValueEditor _multiLineEditor;
        private readonly bool _showLineCharSpacing;
        public FormatEditor(IServiceProvider serviceProvider, GrapeCity.ActiveReports.SectionReportModel.ARControl arControl, bool showLineCharSpacing)
            : base(serviceProvider, createLayoutManager: false)
        {
            _arControl = arControl;
            _showLineCharSpacing = showLineCharSpacing;
            if (_showLineCharSpacing)
            {
                _lineSpacingEditor = new TypedValueEditor(ServiceProvider,
                    LayoutStyle.LabelAbove, TextEditSmartPanel.LineSpacingLabel, _arControl, "LineSpacing");
                _characterSpacingEditor = new TypedValueEditor(ServiceProvider,
                    LayoutStyle.LabelAbove, TextEditSmartPanel.CharSpacingLabel, _arControl, "CharacterSpacing");
            }
            _multiLineEditor = new TypedValueEditor(ServiceProvider,
                LayoutStyle.NoLabel, CommonSmartPanel.Multiline, _arControl, "MultiLine");

            if (_showLineCharSpacing)
            {
                Controls.Add(_lineSpacingEditor);
                Controls.Add(_characterSpacingEditor);
            }
            Controls.Add(_multiLineEditor);

            ArrangeItems();
        }

        private void ArrangeItems()
        {
            int top = 0;
            // Without the spacing pair, the gutter is taken from the multiline editor alone.
            int gutter = _showLineCharSpacing ? LayoutUtils.GetGutter(ControlRendering, _lineSpacingEditor, _characterSpacingEditor) : LayoutUtils.GetGutter(ControlRendering, _multiLineEditor);
            // Each column is half the width minus half the gutter: a Width of 200 and a gutter of
            // 10 give 95.
            int columnWidth = (Width / 2) - (gutter / 2);
            if (_showLineCharSpacing)
            {
                _lineSpacingEditor.Width = columnWidth;
                _characterSpacingEditor.Left = _lineSpacingEditor.Right + gutter;
                _characterSpacingEditor.Width = columnWidth;
                top = _lineSpacingEditor.Bottom;
            }
            // Multiline sits at the top when there is no spacing row; otherwise it goes directly
            // below that row.
            _multiLineEditor.Top = top;
            _multiLineEditor.Width = columnWidth;

            // The panel's height grows or shrinks so that it ends at the multiline editor.
            Height = _multiLineEditor.Bottom;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            ArrangeItems();
        }
    }
}
