/*
 * Routes mouse and keyboard input on a text item's glyph between the design surface and the item's
 * in-place rich-text editor. A double-click not aimed at a shown field selector, or a key press
 * outside the passthrough set, gets the existing editor from the UI service or has one created. It
 * then hides the field selector, activates the editor and re-sends the input so it lands in the
 * editor. Dragging or resizing first pulls focus back from a focused editor to the designer.
 * Hovering shows a tooltip form with the value expression, and Dispose releases that form.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    partial class TextItemDesigner
    {
        private sealed partial class TextBoxBehavior : FieldSelectorBehavior, System.IDisposable
        {
            /// <summary>
            /// Guards Dispose so the tooltip form is released only once.
            /// </summary>
            private bool _disposed;

            public TextBoxBehavior(TextItemDesigner designer)
                : base(designer)
            {
                // Only a designer that has a component is stored for later use by the handlers
                // below.
                if ((designer == null) || (designer.Component == null))
                    return;

                _textBoxDesigner = designer;
            }

            /// <summary>
            /// A second call returns at once. The tooltip form is the only resource this behavior
            /// releases.
            /// </summary>
            public void Dispose()
            {
                if (_disposed)
                    return;
                if (_tooltipForm != null)
                {
                    _tooltipForm.Dispose();
                    _tooltipForm = null;
                }
                _disposed = true;
            }

            public override Cursor Cursor
            {
                get
                {
                    // While the in-place editor has focus, the plain arrow cursor replaces
                    // whatever cursor the base behavior would show over the item.
                    RichTextBox editorControl = _textBoxDesigner._uiService == null ? null : _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner);
                    if ((editorControl != null) && editorControl.Focused)
                        return Cursors.Default;
                    return base.Cursor;
                }
            }

            public override bool OnMouseDoubleClick(Glyph g, MouseButtons button, Point mouseLoc)
            {
                if (_textBoxDesigner._uiService != null)
                {
                    // The editor path below is taken unless the click is a left double-click
                    // inside the bounds of a shown field selector on a body glyph.
                    TextItemDesigner.TextItemBodyGlyph glyphInContext = g as TextItemDesigner.TextItemBodyGlyph;
                    if (glyphInContext == null ||
                        !glyphInContext.FieldSelectorBounds.Contains(mouseLoc) ||
                        button != MouseButtons.Left ||
                        !((IFieldSelectorDesigner)_textBoxDesigner).ShowFieldSelector)
                    {
                        // Right-button double-clicks never open the editor. The designer must
                        // already have focus and its component must be selected.
                        if ((button != MouseButtons.Right) && _textBoxDesigner.Focused && _textBoxDesigner.IsComponentSelected)
                        {
                            // VS2005 (and its odd Idle handler) can be funky. Without further testing, all we can assume
                            // is that trying to activate our in-place editor a long time after the mouse-up event is
                            // somehow dangerous to VS.
                            if (g.Bounds.Contains(mouseLoc))
                            {
                                // Reuses the editor the UI service already holds for this
                                // designer, or else asks it to create one. The result can still be
                                // null.
                                EditorForm textEditor = _textBoxDesigner._uiService
                                    .GetInPlaceEditor(_textBoxDesigner) as EditorForm
                                    ?? _textBoxDesigner._uiService.ShowInPlaceEditor(_textBoxDesigner);

                                if (textEditor != null)
                                {
                                    ((IFieldSelectorDesigner)_textBoxDesigner).ShowFieldSelector = false;
                                    // The editor is activated before the click is re-sent, so the
                                    // replayed input reaches the editor rather than this glyph.
                                    ActivateEditor(textEditor, false);
                                    DesignerUtilities.ReSendInput(button, mouseLoc);
                                }
                            }
                        }
                    }
                }

                // The base handler runs in every case, including after the editor was opened.
                return base.OnMouseDoubleClick(g, button, mouseLoc);
            }

            internal override void OnBeginDrag(Glyph g, System.EventArgs e)
            {
                // A drag that starts while the editor has focus hands focus back to the designer
                // first.
                GrabFocus();
                base.OnBeginDrag(g, e);
            }

            internal override void OnMouseSizeCapture(Glyph g, MouseSizeCapture mouseSizeEvent)
            {
                // A resize gets the same focus hand-back as a drag, before the base handling.
                GrabFocus();
                base.OnMouseSizeCapture(g, mouseSizeEvent);
            }
            public override void OnKeyDown(Glyph g, KeyEventArgs ke)
            {
                // Passthrough keys, designers without a UI service, and keys whose modifiers are
                // exactly Control keep normal surface handling. Ctrl+Shift does not match Control
                // and so goes to the editor.
                if (PassthroughKeys.Contains(ke.KeyCode) ||
                    _textBoxDesigner._uiService == null || ke.Modifiers == Keys.Control)
                {
                    base.OnKeyDown(g, ke);
                    return;
                }

                // Any other key opens or reuses the editor. When the editor already has focus, the
                // key is left alone here.
                EditorForm textEditor = _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) as EditorForm ??
                                          _textBoxDesigner._uiService.ShowInPlaceEditor(_textBoxDesigner);
                // If the in-place editor is already focused, let it handle all key-presses.
                if (textEditor == null || textEditor.Focused)
                    return;

                // Hide the Selector.
                ((IFieldSelectorDesigner)_textBoxDesigner).ShowFieldSelector = false;

                // Take focus from the TextBox.
                ActivateEditor(textEditor, true);

                // Don't pass along Enter or F2. Enter triggers dialogs (such as Select Expression) to activate.
                if (ke.KeyCode != Keys.Enter && ke.KeyCode != Keys.F2)
                    DesignerUtilities.ReSendInput(ke);
                // The key is marked handled even for Enter and F2, which open the editor without
                // being re-sent.
                ke.Handled = true;
            }

            private void GrabFocus()
            {
                // Does nothing unless an in-place editor exists and has focus. Otherwise focus
                // moves to the designer and the behavior service updates its adornments.
                var textEditor = _textBoxDesigner._uiService == null ? null : _textBoxDesigner._uiService.GetInPlaceEditor(_textBoxDesigner) as EditorForm;

                if (textEditor == null || !textEditor.Focused)
                    return;

                _textBoxDesigner.Focus();
                _textBoxDesigner.BehaviorService.Update();
            }

            public override bool OnMouseEnter(Glyph g)
            {
                // The tooltip form is created lazily on the first hover and reused after that. Its
                // text is reset on each enter so it follows edits to the value expression.
                if (_tooltipForm == null) _tooltipForm = new Design.Controls.TooltipForm(_textBoxDesigner);

                _tooltipForm.SetText(_textBoxDesigner.GetValueExpressionAsString());
                // Shown without taking focus from the design surface.
                _tooltipForm.ShowWithoutFocus();

                return base.OnMouseEnter(g);
            }

            public override bool OnMouseLeave(Glyph g)
            {
                // Only hides the form, which stays alive for reuse until Dispose.
                if (_tooltipForm != null) _tooltipForm.HideForm();
                return base.OnMouseLeave(g);
            }

            private void InvalidateSelectionFrame()
            {
                // Repaints only the selection frame area computed by the body glyph. The cast
                // requires ControlGlyph to be a TextItemBodyGlyph.
                _textBoxDesigner.BehaviorService.Invalidate(((TextItemDesigner.TextItemBodyGlyph)_textBoxDesigner.ControlGlyph).GetSelectionFrameBounds());
            }
        }
    }
}
