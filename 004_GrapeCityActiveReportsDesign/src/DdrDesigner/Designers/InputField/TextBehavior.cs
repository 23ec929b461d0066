/*
 * Handles mouse and keyboard input on a text input field so the user can switch from selecting the
 * item to editing its text in place. A left double-click inside a focused, selected item hides the
 * field selector, activates the inline editor and replays the input to it; a keystroke while the
 * editor is inactive does the same. Dragging or resizing first moves focus from an active, focused
 * editor back to the designer. While that editor has focus, the cursor is the default arrow.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Extensibility.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.InputField
{
    internal class TextBehavior : FieldSelectorBehavior, System.IDisposable
    {
        private static readonly ICollection<Keys> PassthroughKeys;
        private readonly ReportItemDesigner _designer;
        private TooltipForm _tooltipForm;
        private bool _disposed;

        public TextBehavior(ReportItemDesigner designer) : base(designer)
        {
            // With no designer or no component, _designer stays null.
            if (designer?.Component == null)
            {
                return;
            }

            _designer = designer;
        }

        public override Cursor Cursor
        {
            get
            {
                if (TextEditor.Active == false || TextEditor.Focused == false)
                {
                    return base.Cursor;
                }
                else
                {
                    return Cursors.Default;
                }
            }
        }

        private TextEditorController TextEditor
        {
            get
            {
                return (_designer as ITextEditorDesigner)?.TextEditor;
            }
        }

        public override bool OnMouseDoubleClick(Glyph g, MouseButtons button, Point mouseLoc)
        {
            // A left double-click inside a shown field selector's bounds is left to the selector
            // and does not start editing.
            if (g is TextGlyph glyph && glyph.FieldSelectorBounds.Contains(mouseLoc) && button == MouseButtons.Left && ((IFieldSelectorDesigner)_designer).ShowFieldSelector)
            {
                // do nothing if the mouse double click was on the field selector
            }
            else if (button != MouseButtons.Right)
            {
                if (_designer.Focused && _designer.IsComponentSelected)
                {
                    if (g.Bounds.Contains(mouseLoc))
                    {
                        ((IFieldSelectorDesigner)_designer).ShowFieldSelector = false;
                        TextEditor.ActivateEditor(false);

                        // Replays the click so that the newly activated editor receives it.
                        DesignerUtilities.ReSendInput(button, mouseLoc);
                    }
                }
            }

            return base.OnMouseDoubleClick(g, button, mouseLoc);
        }

        public override void OnKeyDown(Glyph glyph, KeyEventArgs e)
        {
            // We allow to pass directly some unhandled hotkeys in designer
            if (PassthroughKeys.Contains(e.KeyCode) || e.Modifiers == Keys.Control)
            {
                base.OnKeyDown(glyph, e);
                return;
            }
            // Once the editor is active or focused, keys are left to it and are not handled here.
            if (TextEditor.Active || TextEditor.Focused)
            {
                return;
            }

            ((IFieldSelectorDesigner)_designer).ShowFieldSelector = false;
            TextEditor.ActivateEditor(true);
            // Enter and F2 only start editing; any other key is replayed into the newly active
            // editor.
            if (e.KeyCode != Keys.Enter && e.KeyCode != Keys.F2) // F2 used to edit textbox content
            {
                DesignerUtilities.ReSendInput(e);
            }
            // Marked handled so the designer does not also act on the key.
            e.Handled = true;
        }

        internal override void OnBeginDrag(Glyph g, System.EventArgs e)
        {
            GrabFocus();
            base.OnBeginDrag(g, e);
        }

        internal override void OnMouseSizeCapture(Glyph glyph, SizeMoveEventArgs eventArgs)
        {
            GrabFocus();

            base.OnMouseSizeCapture(glyph, eventArgs);
        }
        private void GrabFocus()
        {
            // Focus moves only when the editor is both active and focused; Update then refreshes
            // the adorners.
            if (!TextEditor.Active || !TextEditor.Focused)
                return;

            _designer.Focus();
            _designer.BehaviorService.Update();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        public void Dispose()
        {
            // After the first call, repeated calls do nothing.
            if (_disposed)
            {
                return;
            }

            if (_tooltipForm != null)
            {
                _tooltipForm.Dispose();
                _tooltipForm = null;
            }

            _disposed = true;
        }
    }
}
