/*
 * In-place editor for a text item in the report designer: a rich text box laid over the item and
 * driven by a TextEditorController that supplies the designer, style, bounds and stored value
 * expression. It keeps two texts: ActualText holds the full expression, while Text shows the
 * shortened form from DesignerUtilities, and SetActualText and SetDisplayText convert between
 * them. SynchEditorWithComponent pulls value, bounds, font, colors, alignment, padding and
 * direction from the component, and ValidateValue checks the edited text as an expression before
 * pushing it back. Painting toggles UserPaint: an unfocused editor paints through OnPaint, while
 * after Activate the native control draws and item borders are added after each WM_PAINT.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    internal class TextEditor : UnicodeRichTextBox
    {
        #region Fields (5)

        /// <summary>
        /// Created on first use by the Evaluator property and then reused.
        /// </summary>
        private ExpressionEvaluatorHelper expressionEvaluator;
        /// <summary>
        /// Re-entrancy guard for ValidateValue: a call made while one is in progress returns false
        /// at once.
        /// </summary>
        private bool _validating;
        private readonly TextEditorController _textController;
        private readonly IUIService uiService;
        /// <summary>
        /// Set by Dispose; OnLostFocus checks it so no text work happens on a disposed control.
        /// </summary>
        private bool _isDisposed;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// A null controller also fails the BehaviorService check because of the null-conditional
        /// access, so it throws ArgumentNullException too.
        /// </summary>
        public TextEditor(TextEditorController textController)
        {
            ActualText = string.Empty;
            if (textController?.Designer.BehaviorService == null)
            {
                throw new ArgumentNullException("textBoxDesigner");
            }

            this._textController = textController;

            // May be null when the component is not sited; ValidateValue then falls back to
            // MessageBox.
            uiService = _textController.Designer.Component?.Site?.GetService(typeof(IUIService)) as IUIService;

            // Items reported as protected get a hidden editor.
            if (DesignerUtilities.IsItemProtected(_textController.Designer))
            {
                this.Visible = false;
            }

            this.Name = "uiEditor";
            this.Multiline = true;
            this.AllowDrop = false;
            this.BorderStyle = BorderStyle.None;
            this.ScrollBars = RichTextBoxScrollBars.Both;
            this.DetectUrls = false;
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.StandardDoubleClick | ControlStyles.Selectable | ControlStyles.StandardClick | ControlStyles.Opaque, true);
            // Keeps the editor sized to the designer; unsubscribed in Dispose.
            this._textController.Designer.SizeChanged += this.DesignerSizeChangedHandler;
            // Losing focus returns to user painting, so the control draws itself and the item
            // borders through OnPaint.
            this.LostFocus += (sender, args) =>
            {
                this.SetUserPaint(true);
            };

            // With validation on focus change turned off, the Validating event is not raised;
            // checking happens only through explicit ValidateValue calls.
            this.CausesValidation = false;
        }

        #endregion Constructors

        #region Protected Methods (9)

        protected override void WndProc(ref Message m)
        {
            // Ctrl+wheel first closes the editor with a save, then forwards the wheel delta from
            // the high word of WParam to the behavior service; the message is swallowed and never
            // reaches the rich edit.
            if (m.Msg == NativeMethods.WM_MOUSEWHEEL && ((int)ModifierKeys & (int)Keys.Control) == (int)Keys.Control)
            {
                // send mouse wheel event to behavior service
                _textController.DeactivateEditor(ExitType.Save);
                var delta = NativeMethods.HiWord(m.WParam);
                _textController.Designer.BehaviorService.PreProcessMouseWheel(new MouseEventArgs(MouseButtons.None, 1, 0, 0, delta));
                return;
            }

            base.WndProc(ref m);

            // In native-paint mode, borders are drawn on top only after the base control has
            // painted, so the text does not cover them.
            if (m.Msg == NativeMethods.WM_PAINT && !GetStyle(ControlStyles.UserPaint))
            {
                // when UserPaint is not set draw borders and text together
                using (Graphics g = CreateGraphics())
                {
                    PerformPaint(_textController, g, GetStyle(ControlStyles.UserPaint), true);
                }
            }
        }

        /// <summary>
        /// Called to start editing: the native control takes over drawing and the whole designer,
        /// children included, is invalidated.
        /// </summary>
        internal void Activate()
        {
            SetUserPaint(false);
        }

        private void SetUserPaint(bool value)
        {
            SetStyle(ControlStyles.UserPaint, value);
            if (!value)
            {
                _textController.Designer.Invalidate(true);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            PerformPaint(_textController, e.Graphics, GetStyle(ControlStyles.UserPaint), true);
        }

        /// <summary>
        /// Moves the origin from the editor to the adorner window and up by the controller's top
        /// padding shift, so borders computed for the designer land on the item's outline.
        /// </summary>
        private static void PerformPaint(TextEditorController textEditor, Graphics graphics, bool userPaint, bool needsTranslate)
        {
            if (needsTranslate)
            {
                Point translate = textEditor.Designer.BehaviorService.ControlToAdornerWindow(textEditor.Designer);
                graphics.TranslateTransform(-translate.X, -translate.Y);
                int translateY = textEditor.GetTopPaddingShift();
                graphics.TranslateTransform(0f, -translateY);
            }

            // draw borders
            DesignerUtilities.RenderBorders(graphics, textEditor.Designer);
        }

        private string ActualText { get; set; }

        /// <summary>
        /// Returns true only when the user chose OK to keep fixing an invalid expression; the
        /// editor is then refocused with all text selected. Otherwise it commits either the edited
        /// text or, after Cancel, the stored expression, and returns false. Passing force skips the
        /// check.
        /// </summary>
        internal bool ValidateValue(bool force)
        {
            if (_validating)
            {
                return false;
            }

            _validating = true;
            if (_textController == null)
            {
                return false;
            }

            SetActualText();
            if (!force && !Evaluator.IsValid(ExpressionInfo.FromString(ActualText)))
            {
                DialogResult result;
                if (uiService != null)
                {
                    result = uiService.ShowMessage(string.Format(CommonResources.TextBoxValueErrorMessageFormat, ActualText), CommonResources.TextBoxValueErrorCaption, MessageBoxButtons.OKCancel);
                }
                else
                {
                    result = MessageBox.Show(this, string.Format(CommonResources.TextBoxValueErrorMessageFormat, ActualText), CommonResources.TextBoxValueErrorCaption, MessageBoxButtons.OKCancel);
                }

                if (result == DialogResult.OK)
                {
                    Focus();
                    SelectAll();
                    _validating = false;
                    return true;
                }

                // Cancel discards the edit by restoring the component's stored expression before
                // syncing.
                ActualText = _textController.GetValueExpressionAsString();
            }

            _textController.SynchComponentWithEditor(ActualText);
            _validating = false;
            return false;
        }

        protected override void OnLostFocus(EventArgs e)
        {
            if (_isDisposed)
            {
                return;
            }

            SetActualText();
            // Only a valid expression is collapsed to its shortened display form; invalid text
            // stays as typed so ValidateValue can report it.
            ExpressionInfo expression = ExpressionInfo.FromString(ActualText);
            if (Evaluator.IsValid(expression))
            {
                SetDisplayText();
            }

            base.OnLostFocus(e);
        }

        protected override bool ProcessCmdKey(ref Message m, Keys keyData)
        {
            // Command keys go through OnKeyDown first, so F2, Alt+Enter, Escape and Apps are
            // handled before the base treats them as shortcuts.
            var args = new KeyEventArgs(keyData);
            OnKeyDown(args);
            return args.Handled || base.ProcessCmdKey(ref m, keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Apps)
            {
                // The Apps key opens the menu at the editor's client origin.
                ShowContextMenu(new Point());
                e.Handled = true;
                return;
            }

            if (e.KeyCode == Keys.F2 || (e.Modifiers == Keys.Alt && e.KeyCode == Keys.Enter))
            {
                _textController.DeactivateEditor(ExitType.Save);
                e.Handled = true;
                return;
            }

            if (e.KeyCode == Keys.Escape)
            {
                // Undoing every change before cancelling returns the text to how it was when
                // editing began, as far as the undo buffer reaches.
                while (this.CanUndo)
                {
                    this.Undo();
                }

                _textController.DeactivateEditor(ExitType.Cancel);

                e.Handled = true;
                return;
            }

            base.OnKeyDown(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // A selected item whose glyph cannot be moved has its selection frame repainted when
            // the editor takes focus.
            if (_textController.Designer.IsComponentSelected && !_textController.Designer.ControlGlyph.Behavior.CanMoveGlyph(_textController.Designer.ControlGlyph))
            {
                InvalidateSelectionFrame();
            }

            if (_textController.Designer.SelectionService != null)
            {
                // Focusing the editor makes its report item the only selected component.
                _textController.Designer.SelectionService.SetSelectedComponents(
                    new PageReportModel.ReportItem[] { _textController.Designer.ReportItem },
                    SelectionTypes.Replace);
            }

            base.OnGotFocus(e);
        }

        protected override void OnVScroll(EventArgs e)
        {
            // Suppress the 'Double Buffered' adorners on scroll.
            Invalidate();
            base.OnVScroll(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ShowContextMenu(new Point(e.X, e.Y));
            }

            base.OnMouseUp(e);
        }

        private void ShowContextMenu(Point point)
        {
            // No menu appears unless the glyph, item, site and CoreUIService are all present; the
            // client point is converted to screen coordinates.
            if (_textController.Designer.ControlGlyph != null &&
                _textController.Designer.ReportItem != null &&
                _textController.Designer.ReportItem.Site != null &&
                _textController.Designer.ReportItem.Site.GetService(typeof(CoreUIService))
                is CoreUIService uiManager)
            {
                uiManager.ShowContextMenu(
                    _textController.Designer.ReportItem,
                    _textController.Designer.ControlGlyph.UIContext,
                    this.PointToScreen(point));
            }
        }

        #endregion Protected Methods

        protected override object CreateRichEditOleCallback()
        {
            // Installs the callback below so the rich edit accepts pastes and drops as plain text.
            return new RichEditOleCallback();
        }

        #region Public Methods (1)

        public void SynchEditorWithComponent()
        {
            if (_textController == null)
            {
                return;
            }

            // While focused, the user's current text is kept by re-expanding the displayed text;
            // otherwise it is reloaded from the component.
            if (this.Focused)
            {
                SetActualText();
            }
            else
            {
                ActualText = _textController.GetValueExpressionAsString();
            }

            SetDisplayText();
            BackColor = _textController.Designer.GetDesignerBackColor();
            Bounds = _textController.GetRenderingBounds();
            Font = DesignerUtilities.CreateFontFrodalteVikStyles(_textController.Designer).ToNative();
            SelectionFont = Font;
            ForeColor = _textController.Style.Color.ToColor();
            // Parsed case-insensitively; a TextAlign string that matches no ComponentAlignment
            // member makes Enum.Parse throw.
            ComponentAlignment alignment =
                (ComponentAlignment)Enum.Parse(typeof(ComponentAlignment), _textController.Style.TextAlign, true);
            // Padding is converted to twips, the unit EM_SETPARAFORMAT uses for indents.
            float leftPadding = _textController.Style.PaddingLeft.ToTwips();
            float rightPadding = _textController.Style.PaddingRight.ToTwips();
            SetFormatting(alignment, leftPadding, rightPadding);
            // Text starting with "=" always runs left to right. Literal text follows the evaluated
            // Style.Direction: "rtl" in any case gives Yes, other non-empty values give No, and an
            // empty result keeps the current setting.
            if (IsValueExpression())
            {
                RightToLeft = RightToLeft.No;
            }
            else
            {
                string direction = Evaluator.EvaluateAsString(_textController.Designer.ReportItem.Style.Direction);
                if (!string.IsNullOrEmpty(direction))
                {
                    if (direction.ToLower(CultureInfo.InvariantCulture) == "rtl")
                    {
                        RightToLeft = RightToLeft.Yes;
                    }
                    else
                    {
                        RightToLeft = RightToLeft.No;
                    }
                }
            }

            // Focused editors use native painting; unfocused ones paint themselves.
            SetUserPaint(!this.Focused);
        }

        #endregion Public Methods

        #region Private Methods (4)

        private void SetDisplayText()
        {
            // Formatting is reapplied after Text is replaced so the new content gets the item's
            // alignment and indents.
            this.Text = DesignerUtilities.ShortenDisplayText(ActualText);
            if (_textController != null)
            {
                ComponentAlignment alignment = (ComponentAlignment)Enum.Parse(typeof(ComponentAlignment), _textController.Style.TextAlign, true);
                float leftPadding = _textController.Style.PaddingLeft.ToTwips();
                float rightPadding = _textController.Style.PaddingRight.ToTwips();
                SetFormatting(alignment, leftPadding, rightPadding);
            }
        }

        private void SetActualText()
        {
            // Inverse of ShortenDisplayText, recovering the full expression from what is shown.
            ActualText = DesignerUtilities.ExpandShortenedText(Text);
        }

        private void InvalidateSelectionFrame()
        {
            if (_textController.Designer.ControlGlyph is ControlBodyGlyph cbg)
            {
                _textController.Designer.BehaviorService.Invalidate(cbg.GetSelectionFrameBounds());
            }
        }

        private void SetFormatting(
            ComponentAlignment alignment,
            float leftPadding,
            float rightPadding)
        {
            // saving selection
            int selectionStart = this.SelectionStart;
            int selectionLength = this.SelectionLength;
            // Selecting everything makes EM_SETPARAFORMAT apply to every paragraph; the caller's
            // selection is put back at the end.
            SelectAll();
            NativeMethods.PARAFORMAT2 pf = new NativeMethods.PARAFORMAT2();
            bool state = false;
            // For the enum's default alignment, alignment alone is sent first and the second
            // message leaves out the alignment bit (mask 0xC3). Any other alignment is sent
            // together with the indents (mask 0xCB).
            if (alignment == default(ComponentAlignment))
            {
                // PFM_ALIGNMENT to not change indents
                pf.cbSize = Marshal.SizeOf<NativeMethods.PARAFORMAT2>(pf);
                pf.dwMask = 0x00000008;
                pf.wAlignment = (short)alignment;
                NativeMethods.SendMessage(new HandleRef(this, this.Handle), NativeMethods.EM_SETPARAFORMAT, 0, ref pf);
                state = true;
            }

            // The native control requires cbSize to hold the structure size on each message.
            pf.cbSize = Marshal.SizeOf<NativeMethods.PARAFORMAT2>(pf);
            // PFM_STARTINDENT, PFM_RIGHTINDENT, PFM_SPACEBEFORE, PFM_SPACEAFTER (0xC3)
            pf.dwMask = 0x000000C3 | (uint)(state ? 0 : 0x00000008);
            pf.wAlignment = (short)alignment;
            // Fractional twips are truncated when converted to the integer indent fields.
            pf.dxStartIndent = (int)leftPadding;
            pf.dxRightIndent = (int)rightPadding;
            NativeMethods.SendMessage(new HandleRef(this, this.Handle), NativeMethods.EM_SETPARAFORMAT, 0, ref pf);
            this.SelectionStart = selectionStart;
            this.SelectionLength = selectionLength;
        }

        private bool IsValueExpression()
        {
            // Example: "  =1+1" trims to "=1+1" and counts as an expression, while an empty or
            // blank value does not.
            string actualText = _textController.GetValueExpressionAsString().Trim();
            return actualText.Length > 0 && actualText.StartsWith("=");
        }

        private void DesignerSizeChangedHandler(object sender, EventArgs e)
        {
            if (this._textController == null)
            {
                return;
            }

            // Follows designer resizes, using the same bounds calculation as
            // SynchEditorWithComponent.
            this.Bounds = this._textController.GetRenderingBounds();
        }

        #endregion Private Methods

        #region Dispose Methods (1)

        /// <summary>
        /// Runs its body once; the SizeChanged handler is removed only on explicit disposal, and
        /// base.Dispose runs in finally even if unsubscribing throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            try
            {
                if (disposing)
                {
                    if (this._textController != null)
                    {
                        this._textController.Designer.SizeChanged -=
                            this.DesignerSizeChangedHandler;
                    }
                }

                this._isDisposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #endregion Dispose Methods

        #region Properties (1)

        /// <summary>
        /// Evaluates against the designer's ReportItem as it is on first use; the helper is kept
        /// for the editor's lifetime.
        /// </summary>
        internal ExpressionEvaluatorHelper Evaluator => expressionEvaluator ?? (expressionEvaluator = new ExpressionEvaluatorHelper(_textController.Designer.ReportItem));

        #endregion Properties

        #region Classes (2) 

        // Defines a simple OleCallback for the rich text box, that
        // always allows the richedit control to complete paste operations,
        // even when called in response to a drag-drop.  This is a workaround for
        // the underlying problem that the richedit control doesn't ever
        // call the IRichEditOleCallback::QueryAcceptData method.
        private sealed class RichEditOleCallback : IRichEditOleCallback
        {
            #region Methods (10) 

            // Public Methods (10) 

            // Yep - this one better fail...
            public UInt32 ContextSensitiveHelp(bool fEnterMode)
            {
                return NativeMethods.E_NOTIMPL;
            }

            // Same with this one.
            public UInt32 DeleteObject(IntPtr lpoleobj)
            {
                return NativeMethods.E_NOTIMPL;
            }

            // I do not want to deal with no stinkin' embedded objects
            public UInt32 GetClipboardData(IntPtr lpchrg, UInt32 reco, IntPtr lplpdataobj)
            {
                return NativeMethods.E_NOTIMPL;
            }

            // No context menu for objects, thank you.
            public UInt32 GetContextMenu(UInt16 seltype, IntPtr lpoleobj, IntPtr lpchrg, IntPtr lphmenu)
            {
                return NativeMethods.E_NOTIMPL;
            }

            // Don't quite know what to do with this, so I'll refuse it.
            public UInt32 GetDragDropEffect(bool fDrag, UInt32 grfKeyState, IntPtr pdwEffects)
            {
                return NativeMethods.E_NOTIMPL;
            }

            // Not for in-place editing...
            public UInt32 GetInPlaceContext(IntPtr lplpFrame, IntPtr lplpDoc, IntPtr lpFrameInfo)
            {
                return NativeMethods.E_NOTIMPL;
            }

            // Can't deal with any sub objects
            public UInt32 GetNewStorage(IntPtr lplpstg)
            {
                return NativeMethods.E_NOTIMPL;
            }

            // This one actually gets called for drop or paste operations
            public UInt32 QueryAcceptData(IntPtr dataObject, ref ushort lpcfFormat, uint reco, int fReally, IntPtr hMetaPict)
            {
                // Make the richedit control accept whatever data the data object says that it can format.
                // This is very crude and may result in paste operations being accepted when they shouldn't be!
                lpcfFormat = (ushort)DataFormats.GetFormat(DataFormats.Text).Id;
                // The reported format is the plain-text clipboard format, so the rich edit takes
                // dropped or pasted data as text.
                return NativeMethods.S_OK; // Yes, I'll accept the data
            }

            // Don't do objects - sorry
            public UInt32 QueryInsertObject(IntPtr lpclsid, IntPtr lpstg, int cp)
            {
                return NativeMethods.E_NOTIMPL;
            }

            /// <summary>
            /// Every method here except QueryAcceptData returns E_NOTIMPL.
            /// </summary>
            public UInt32 ShowContainerUI(bool fShow)
            {
                return NativeMethods.E_NOTIMPL;
            }

            #endregion Methods 
        }

        // The IRichEditOleCallback COM interface, ported from the Win32 API.
        [ComImport, Guid("00020d03-0000-0000-c000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IRichEditOleCallback
        {
            #region Methods (10) 

            // Public Methods (10) 

            [PreserveSig]
            UInt32 GetNewStorage(IntPtr lplpstg);
            /// <summary>
            /// Order must match the native vtable because a ComImport interface binds by slot;
            /// PreserveSig returns each HRESULT as a value instead of turning failures into
            /// exceptions.
            /// </summary>
            [PreserveSig]
            UInt32 GetInPlaceContext(IntPtr lplpFrame, IntPtr lplpDoc, IntPtr lpFrameInfo);
            [PreserveSig]
            UInt32 ShowContainerUI([MarshalAs(UnmanagedType.Bool)] bool fShow);
            [PreserveSig]
            UInt32 QueryInsertObject(IntPtr lpclsid, IntPtr lpstg, int cp);
            [PreserveSig]
            UInt32 DeleteObject(IntPtr lpoleobj);
            [PreserveSig]
            UInt32 QueryAcceptData(IntPtr dataObject, ref ushort lpcfFormat, UInt32 reco, int fReally, IntPtr hMetaPict);
            [PreserveSig]
            UInt32 ContextSensitiveHelp([MarshalAs(UnmanagedType.Bool)] bool fEnterMode);
            [PreserveSig]
            UInt32 GetClipboardData(IntPtr lpchrg, UInt32 reco, IntPtr lplpdataobj);
            [PreserveSig]
            UInt32 GetDragDropEffect([MarshalAs(UnmanagedType.Bool)] bool fDrag, UInt32 grfKeyState, IntPtr pdwEffects);
            [PreserveSig]
            UInt32 GetContextMenu(UInt16 seltype, IntPtr lpoleobj, IntPtr lpchrg, IntPtr lphmenu);

            #endregion Methods 
        }

        #endregion Classes
    }
}
