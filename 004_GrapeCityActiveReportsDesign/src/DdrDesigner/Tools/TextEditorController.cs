/*
 * Runs the in-place text editor of a report item designer: editing starts by adding a TextEditor
 * to the designer's controls and ends by removing it. An optional designer service is told when
 * editing is entered and exited, and it can cancel entry. Activation hooks LostFocus so that
 * leaving the editor saves and deactivates it; if ValidateValue returns true during a save, the
 * editor is kept and activation is posted again through BeginInvoke. The controller also maps
 * padding into editor bounds, writes edited text back to the item only when it changed, and edits
 * the selection through native edit-control messages.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal class TextEditorController
    {
        private const int EM_EXGETSEL = 0x0434;
        private const int EM_EXSETSEL = 0x0437;
        private const int EM_REPLACESEL = 0x00C2;

        private readonly TextEditor _editor;

        /// <summary>
        /// Prevents from re-entrancy when we deactivate editor.
        /// </summary>
        private bool _deactivating;

        private readonly Core.Rendering.IExpressionEvaluatorService _evaluatorService;
        /// <summary>
        /// Resolved lazily by EUDService from the report item's site and then cached; while the
        /// site offers no such service it stays null and is looked up again on each access.
        /// </summary>
        private Design.ArDesigner.IARDesignerService _eudService;

        public TextEditor Editor
        {
            get
            {
                return _editor;
            }
        }

        public Extensibility.Rendering.Components.IStyle Style
        {
            get
            {
                // A new DesignStyle is built on every read from the item's current style and the
                // evaluator.
                return new Designers.DesignStyle(Designer.ReportItem.Style, _evaluatorService);
            }
        }

        public bool Focused
        {
            get
            {
                return Editor.Focused;
            }
        }

        private ITextEditorDesigner TextDesigner
        {
            get { return Designer as ITextEditorDesigner; }
        }

        #region Move from designer

        public Designers.ReportItemDesigner Designer { get; }

        public bool Active
        {
            get
            {
                // Editing counts as active exactly when the designer's first child control is a
                // TextEditor.
                return Designer != null
                       && Designer.Controls.Count != 0 && Designer.Controls[0] is TextEditor;
            }
        }

        #endregion

        public TextEditorController(Designers.ReportItemDesigner designer, Core.Rendering.IExpressionEvaluatorService evaluator)
        {
            Designer = designer;
            this._evaluatorService = evaluator;
            _editor = new TextEditor(this);
        }

        public int GetTopPaddingShift()
        {
            var padding = Designer.StyleDesigner.ComputedStyle.Padding;
            // Top padding is evaluated as a length and converted to vertical display units.
            var shift = Designer.Evaluator.EvaluateAsLength(padding.Top);
            return Designer.ConversionService.VerticalLengthToDisplayUnits(shift);
        }

        private int GetBottomPaddingShift()
        {
            var padding = Designer.StyleDesigner.ComputedStyle.Padding;
            var shift = Designer.Evaluator.EvaluateAsLength(padding.Bottom);
            return Designer.ConversionService.VerticalLengthToDisplayUnits(shift);
        }

        /// <summary>
        /// Shrinks the designer's client rectangle by the top and bottom padding: with a client
        /// height of 100 and paddings of 4 and 6 display units, the bounds start 4 units lower and
        /// are 90 high.
        /// </summary>
        public System.Drawing.Rectangle GetRenderingBounds()
        {
            var paddingShift = GetTopPaddingShift();
            var bottomPaddingShift = GetBottomPaddingShift();
            return new System.Drawing.Rectangle(Designer.ClientRectangle.X,
                Designer.ClientRectangle.Y + paddingShift, Designer.ClientRectangle.Width,
                Designer.ClientRectangle.Height - paddingShift - bottomPaddingShift);
        }

        public void InvalidateEditor()
        {
            Editor.Focus();
            Editor.Invalidate();
        }

        private void ActivateEditor()
        {
            ActivateEditor(true);
        }

        public void ActivateEditor(bool selectContent)
        {
            var cancelEditing = false;
            // The service may set cancelEditing, in which case the editor is never added.
            EUDService?.OnEditModeEntering(this.Designer.ReportItem, ref cancelEditing);
            if (cancelEditing)
            {
                return;
            }
            Designer.Controls.Add(Editor);
            // The handler unsubscribes itself before deactivating, so it runs once per
            // subscription.
            Editor.LostFocus += TextBoxDesignerLostFocus;
            // The editor text is loaded from the component before focusing and selecting, so the
            // selection covers the current value.
            Editor.SynchEditorWithComponent();
            _editor.Focus();
            _editor.Activate();
            if (selectContent)
            {
                _editor.Select(0, _editor.TextLength);
            }
        }

        private void TextBoxDesignerLostFocus(object sender, System.EventArgs e)
        {
            Editor.LostFocus -= TextBoxDesignerLostFocus;
            // Losing focus saves without refocusing the designer, so focus stays wherever it went.
            DeactivateEditor(ExitType.Save, false, false);
            Designer.BehaviorService.Invalidate();
            InvalidateSelectionFrame();
        }

        private void InvalidateSelectionFrame()
        {
            // The cast throws InvalidCastException if ControlGlyph is any other glyph type; only
            // the area of its selection frame is repainted.
            var glyph = (Behavior.ControlBodyGlyph)Designer.ControlGlyph;
            var glyphBounds = glyph.GetSelectionFrameBounds();

            Designer.BehaviorService.Invalidate(glyphBounds);
        }

        public void DeactivateEditor(ExitType exitType)
        {
            DeactivateEditor(exitType, true, false);
        }

        internal void DeactivateEditorImmediately()
        {
            DeactivateEditor(ExitType.Save, true, true);
        }

        private void DeactivateEditor(ExitType exitType, bool refocus, bool force)
        {
            if (_deactivating)
            {
                return;
            }
            _deactivating = true;
            // repeat is true when TryToDestroyInPlaceEditor keeps the editor. Activation is then
            // posted through BeginInvoke to run later on the UI message loop, and the designer is
            // not refocused.
            var repeat = !TryToDestroyInPlaceEditor(Designer, exitType, force);

            if (repeat)
            {
                Designer.BeginInvoke(new System.Windows.Forms.MethodInvoker(ActivateEditor));
            }
            if (!repeat & refocus)
            {
                Designer.Focus();
            }
            _deactivating = false;
        }

        private ArDesigner.IARDesignerService EUDService => _eudService ?? (_eudService = ((System.ComponentModel.Component)Designer.ReportItem).Site?.GetService(typeof(ArDesigner.IARDesignerService)) as ArDesigner.IARDesignerService);

        /// <summary>
        /// Returns false only for a save whose ValidateValue call returns true, and then the editor
        /// stays. Otherwise, if the editor is the designer's single child, it is removed and the
        /// service is told of the exit. A null designer or a missing editor also counts as
        /// destroyed.
        /// </summary>
        private bool TryToDestroyInPlaceEditor(Designers.ReportItemDesigner textBoxDesigner, ExitType exitType, bool force)
        {
            if (textBoxDesigner == null)
            {
                return true;
            }
            // check to see if we have an edit control and do some validation
            if (textBoxDesigner.Controls.Count == 1
                && textBoxDesigner.Controls[0] is TextEditor editControl)
            {
                if (exitType == ExitType.Save && editControl.ValidateValue(force))
                {
                    textBoxDesigner.BehaviorService.Invalidate();
                    return false;
                }
                textBoxDesigner.Controls.Remove(editControl);
                textBoxDesigner.BehaviorService.Invalidate();
                if (EUDService != null)
                {
                    EUDService.OnEditModeExit(textBoxDesigner.ReportItem, exitType);
                }
            }
            return true;
        }

        public void SynchComponentWithEditor(string actualText)
        {
            if (TextDesigner == null)
            {
                return;
            }
            if (actualText != GetValueExpressionAsString())
            {
                // The text is parsed with ExpressionInfo.FromString and written only when it
                // differs from the item's current value text.
                TextDesigner?.SetValue(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(actualText));
            }
        }

        public void DeleteSelection()
        {
            NativeMethods.CHARRANGE cr = new NativeMethods.CHARRANGE();
            NativeMethods.SendMessage(new System.Runtime.InteropServices.HandleRef(this, Editor.Handle), EM_EXGETSEL, 0, ref cr);
            // With an empty selection, meaning only a caret, the range is widened by one
            // character, so the replace message below acts on the character after the caret.
            if (cr.cpMin == cr.cpMax)
            {
                ++cr.cpMax;
                NativeMethods.SendMessage(new System.Runtime.InteropServices.HandleRef(this, Editor.Handle), EM_EXSETSEL, 0, ref cr);
            }
            NativeMethods.SendMessage(new System.Runtime.InteropServices.HandleRef(this, Editor.Handle), EM_REPLACESEL, 1, 0);
        }

        public string GetValueExpressionAsString()
        {
            if (TextDesigner == null)
            {
                return string.Empty;
            }
            return TextDesigner.GetValue();
        }

    }
}
