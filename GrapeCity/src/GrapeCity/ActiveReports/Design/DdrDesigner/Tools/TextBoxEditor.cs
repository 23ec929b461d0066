/*
 * Lets a report item's text be edited in place on the design surface. TextEditorController creates
 * a TextEditor and adds it as the designer's first child control. The editor shows a shortened
 * form of the component's value expression, keeps the full text in ActualText, and takes styling
 * and bounds from the designer. On save or loss of focus, the controller asks the editor to
 * validate and write the text back through ITextEditorDesigner, then removes the editor. If the
 * user chooses to keep editing an invalid value, the editor is re-added asynchronously. The two
 * classes call into each other, so the controller must set Designer before it constructs the
 * editor.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.ActiveReports.Rdl.Themes;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    using RichTextEditBase = GrapeCity.ActiveReports.Design.Win.Internal.UnicodeRichTextBox;
    /// <summary>
    /// RichEdit-based control placed over a report item while its text is edited; it swaps between
    /// showing the full expression text and a shortened display text.
    /// </summary>
    internal class TextEditor : RichTextEditBase
    {
        /// <summary>
        /// COM declaration of the RichEdit OLE callback, with the methods in interface order;
        /// PreserveSig lets each method return its HRESULT directly as a uint.
        /// </summary>
        [ComImport, Guid("00020d03-0000-0000-c000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IRichEditOleCallback
        {
            [PreserveSig]
            uint GetNewStorage(nint pLike);

            [PreserveSig]
            uint GetInPlaceContext(
                nint pLike,
                nint pLike_1,
                nint pLike_2);

            [PreserveSig]
            uint ShowContainerUI([MarshalAs(UnmanagedType.Bool)] bool fShow);

            [PreserveSig]
            uint QueryInsertObject(
                nint pLike,
                nint pLike_1,
                int lCharPos);

            [PreserveSig]
            uint DeleteObject(nint pLike);

            [PreserveSig]
            uint QueryAcceptData(
                nint pLike,
                ref ushort cfFormat,
                uint aLike,
                int fReally,
                nint hMetaPict);

            [PreserveSig]
            uint ContextSensitiveHelp([MarshalAs(UnmanagedType.Bool)] bool fEnterMode);

            [PreserveSig]
            uint GetClipboardData(
                nint pLike,
                uint aLike,
                nint __MIDL_0019);

            [PreserveSig]
            uint GetDragDropEffect(
                [MarshalAs(UnmanagedType.Bool)] bool fDrag,
                uint grfKeyState,
                nint pdwEffect);

            [PreserveSig]
            uint GetContextMenu(
                ushort __MIDL_0020,
                nint pLike,
                nint __MIDL_0021,
                nint phMenu);
        }

        /// <summary>
        /// Callback given to the RichEdit control; every member except QueryAcceptData declines
        /// with E_NOTIMPL, so the control gets no container services such as storage, in-place
        /// objects or custom context menus.
        /// </summary>
        private sealed class RichEditOleCallback : IRichEditOleCallback
        {
            private const uint E_NOTIMPL = 0x80004001;
            private const uint S_OK = 0;

            public uint ContextSensitiveHelp(bool fEnterMode)
            {
                return E_NOTIMPL;
            }

            public uint DeleteObject(nint pLike)
            {
                return E_NOTIMPL;
            }

            public uint GetClipboardData(nint pLike, uint aLike, nint __MIDL_0019)
            {
                return E_NOTIMPL;
            }

            public uint GetContextMenu(ushort __MIDL_0020, nint pLike, nint __MIDL_0021, nint phMenu)
            {
                return E_NOTIMPL;
            }

            public uint GetDragDropEffect(bool fDrag, uint grfKeyState, nint pdwEffect)
            {
                return E_NOTIMPL;
            }

            public uint GetInPlaceContext(nint pLike, nint pLike_1, nint pLike_2)
            {
                return E_NOTIMPL;
            }

            public uint GetNewStorage(nint pLike)
            {
                return E_NOTIMPL;
            }

            /// <summary>
            /// Rewrites the format the control will accept to the plain-text clipboard format and
            /// returns S_OK, so pasted or dropped data comes in as plain text rather than rich
            /// content.
            /// </summary>
            public uint QueryAcceptData(nint pLike, ref ushort cfFormat, uint aLike, int fReally, nint hMetaPict)
            {
                cfFormat = (ushort) (uint) DataFormats.GetFormat(DataFormats.Text).Id;
                return S_OK;
            }

            public uint QueryInsertObject(nint pLike, nint pLike_1, int lCharPos)
            {
                return E_NOTIMPL;
            }

            public uint ShowContainerUI(bool fShow)
            {
                return E_NOTIMPL;
            }
        }

        /// <summary>
        /// Re-entrancy flag for ValidateValue; a message box opened during validation can lead to a
        /// nested call, which then returns false at once.
        /// </summary>
        private bool _validating;
        private readonly TextEditorController _textController;
        /// <summary>
        /// Null when the designed component has no site; ValidateValue then falls back to a plain
        /// MessageBox owned by this control.
        /// </summary>
        private readonly IUIService? uiService;
        private bool _isDisposed;
        private ExpressionEvaluator? expressionEvaluator;

        /// <summary>
        /// The controller must already have a Designer with a BehaviorService, because this
        /// constructor subscribes to the designer's SizeChanged and reads its site.
        /// </summary>
        public TextEditor(TextEditorController textController)
        {
            ActualText = string.Empty;
            if (textController?.Designer.BehaviorService == null)
            {
                throw new ArgumentNullException("textBoxDesigner");
            }
            _textController = textController;

            if (_textController.Designer.Component?.Site != null)
            {
                uiService = _textController.Designer.Component.Site.GetService(typeof(IUIService)) as IUIService;  
            }
            else
            {
                uiService = null;
            }
            // A protected item still gets an editor instance, but it is hidden.
            if (ReportDesignHelpers.IsItemProtected(_textController.Designer))
                Visible = false;
            Name = "uiEditor";
            Multiline = true;
            AllowDrop = false;
            BorderStyle = BorderStyle.None;
            ScrollBars = RichTextBoxScrollBars.Both;
            DetectUrls = false;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.StandardClick |
                     ControlStyles.Selectable | ControlStyles.StandardDoubleClick | ControlStyles.Opaque, true);
            _textController.Designer.SizeChanged += DesignerSizeChangedHandler;
            // On leaving focus the control goes back to managed painting, so OnPaint draws the
            // borders again.
            LostFocus += (_, _) => SetUserPaint(true);
            CausesValidation = false; // if we don't prevent cause validation, we'll not be able to validate the value
        }

        /// <summary>
        /// Ctrl+wheel first saves and closes the editor, then hands the wheel delta to the behavior
        /// service, so the surface handles the wheel instead of the text box scrolling.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == NativeMethods.WM_MOUSEWHEEL && (ModifierKeys & Keys.Control) == Keys.Control)
            {
                _textController.DeactivateEditor(ExitType.Save);
                // For WM_MOUSEWHEEL the high word of wParam is the signed wheel delta, for example
                // 120 for one notch away from the user.
                var delta = NativeMethods.HiWord(m.WParam);
                _textController.Designer.BehaviorService.PreProcessMouseWheel(new MouseEventArgs(MouseButtons.None, 1, 0,
                    0, delta));
            }
            else
            {
                base.WndProc(ref m);
                // While UserPaint is off the native RichEdit paints the text, so the report item
                // borders are drawn afterwards on top of it.
                if (m.Msg == NativeMethods.WM_PAINT)
                {
                    if (!GetStyle(ControlStyles.UserPaint))
                    {
                        using var g = CreateGraphics();
                        PerformPaint(_textController, g, GetStyle(ControlStyles.UserPaint), true);
                    }
                }
            }
        }

        internal void Activate()
        {
            SetUserPaint(false);
        }

        /// <summary>
        /// True while inactive, so OnPaint runs; false once activated, so native painting plus the
        /// overlay in WndProc are used. Switching off repaints the designer and its children.
        /// </summary>
        private void SetUserPaint(bool value)
        {
            SetStyle(ControlStyles.UserPaint, value);
            if (!value)
                _textController.Designer.Invalidate(true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            PerformPaint(_textController, e.Graphics, GetStyle(ControlStyles.UserPaint), true);
        }

        /// <summary>
        /// The editor sits at the designer's client area shifted down by the top padding, so the
        /// graphics are moved back by the adorner-window offset and the padding before borders are
        /// drawn in designer coordinates.
        /// </summary>
        private static void PerformPaint(TextEditorController textEditorController, Graphics g, bool b, bool applyPadding)
        {
            if (applyPadding)
            {
                Point adorner = textEditorController.Designer.BehaviorService.ControlToAdornerWindow(
                    textEditorController.Designer);
                g.TranslateTransform(-adorner.X, -adorner.Y);
                int topPaddingShift = textEditorController.GetTopPaddingShift();
                g.TranslateTransform(0, -topPaddingShift);
            }
            ReportDesignHelpers.RenderBorders(g, textEditorController.Designer);
        }

        /// <summary>
        /// Full, unshortened text of the value; Text holds only what
        /// ReportDesignHelpers.ShortenDisplayText produced from it.
        /// </summary>
        private string ActualText { get; set; }

        /// <summary>
        /// Returns true when the user wants to keep editing an invalid value; the caller then
        /// leaves the editor open. Returns false once the text has been written back, or once the
        /// user cancels and the component value is restored. Passing force skips the validity
        /// check.
        /// </summary>
        internal bool ValidateValue(bool force)
        {
            if (_validating)
                return false;
            _validating = true;

            if (_textController == null)
                return false;
            SetActualText();
            // The expanded text is parsed and checked with the report item's evaluator; only an
            // invalid value shows the OK/Cancel prompt.
            if (!force && !Evaluator.IsValid(ExpressionInfo.FromString(ActualText)))
            {
                DialogResult result;
                if (uiService != null)
                {
                    result = uiService.ShowMessage(
                        string.Format(CommonResources.TextBoxValueErrorMessageFormat, ActualText),
                        CommonResources.TextBoxValueErrorCaption, MessageBoxButtons.OKCancel);
                    
                }
                else
                {
                    result = MessageBox.Show(this,
                        string.Format(CommonResources.TextBoxValueErrorMessageFormat, ActualText),
                        CommonResources.TextBoxValueErrorCaption, MessageBoxButtons.OKCancel);
                }
                // OK means correct the text: the editor keeps focus with all text selected and
                // nothing is written back.
                if (result == DialogResult.OK)
                {
                    Focus();
                    SelectAll();
                    _validating = false;
                    return true;
                }
                // restore the text.
                ActualText = _textController.GetValueExpressionAsString();
            }
            // After a cancel, ActualText equals the component value, so this write-back leaves the
            // component unchanged.
            _textController.SynchComponentWithEditor(ActualText);
            _validating = false;
            return false;
        }

        /// <summary>
        /// A valid value is shortened again for display once focus leaves; an invalid one stays in
        /// its full form.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            if (_isDisposed)
                return;
            SetActualText();
            var expression = ExpressionInfo.FromString(ActualText);
            if (Evaluator.IsValid(expression))
            {
                SetDisplayText();
            }
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Command keys such as F2, Escape, Alt+Enter and Apps are routed through OnKeyDown at this
        /// stage; when it marks them handled, normal command processing is skipped.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message m, Keys keyData)
        {
            var ke = new KeyEventArgs(keyData);
            OnKeyDown(ke);
            return ke.Handled || base.ProcessCmdKey(ref m, keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Apps)
            {
                // The Apps key has no mouse position, so the menu opens at the editor's top-left
                // client corner.
                ShowContextMenu(new Point());
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.F2 || (e.Modifiers == Keys.Alt && e.KeyCode == Keys.Return))
            {
                _textController.DeactivateEditor(ExitType.Save);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                // Escape rolls back every edit in the undo buffer before closing with Cancel, so
                // the text box no longer holds the typed changes.
                while (CanUndo)
                    Undo();
                _textController.DeactivateEditor(ExitType.Cancel);
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// Focusing the editor also makes its report item the only selected component, and repaints
        /// the selection frame when the glyph cannot be moved.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            if (_textController.Designer.IsComponentSelected &&
                !_textController.Designer.ControlGlyph.Behavior.CanMoveGlyph(
                    _textController.Designer.ControlGlyph))
                InvalidateSelectionFrame();

            if (_textController.Designer.SelectionService != null)
                _textController.Designer.SelectionService.SetSelectedComponents(
                    new IComponent[] {_textController.Designer.ReportItem}, SelectionTypes.Replace);
            base.OnGotFocus(e);
        }

        protected override void OnVScroll(EventArgs e)
        {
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

        /// <summary>
        /// The menu is shown only when the glyph, report item, site and CoreUIService are all
        /// present; otherwise nothing happens.
        /// </summary>
        private void ShowContextMenu(Point point)
        {
            if (_textController.Designer.ControlGlyph == null) return;
            if (_textController.Designer.ReportItem == null) return;
            if (_textController.Designer.ReportItem.Site == null) return;
            if (_textController.Designer.ReportItem.Site.GetService(typeof(CoreUIService)) is not
                CoreUIService uiService) return;
            uiService.ShowContextMenu(
                _textController.Designer.ReportItem,
                _textController.Designer.ControlGlyph.UIContext,
                PointToScreen(point));
        }

        /// <summary>
        /// Installs RichEditOleCallback so the control takes pasted and dropped content as plain
        /// text.
        /// </summary>
        protected override object? CreateRichEditOleCallback()
        {
            // We override this method to make RichEdit control src text with plain text.
            return new RichEditOleCallback();
        }

        /// <summary>
        /// Refreshes text, colors, font, bounds, alignment and direction from the component; while
        /// focused, the user's typed text is kept instead of being overwritten by the stored value.
        /// </summary>
        public void SynchEditorWithComponent()
        {
            if (_textController == null)
                return;
            if (Focused)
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
            Font = ReportDesignHelpers.CreateFontFrodalteVikStyles(_textController.Designer).ToNative();
            SelectionFont = Font;
            ForeColor = _textController.Style.Color.ToColor();
            // TextAlign is parsed ignoring case, so "center" and "Center" give the same value; a
            // name that matches no member makes Enum.Parse throw.
            var alignment = (ComponentAlignment) Enum.Parse(typeof(ComponentAlignment),
                _textController.Style.TextAlign, true);
            SetFormatting(alignment, _textController.Style.PaddingLeft.ToTwips(),
                _textController.Style.PaddingRight.ToTwips());
            // Values that start with "=" are always shown left to right; for others the style's
            // Direction is evaluated, and only "rtl" in any case gives RightToLeft.Yes.
            if (IsValueExpression())
            {
                RightToLeft = RightToLeft.No;
            }
            else
            {
                string direction = Evaluator.EvaluateAsString(_textController.Designer.ReportItem.Style.Direction);
                RightToLeft = direction.ToLower(CultureInfo.InvariantCulture) == "rtl"
                    ? RightToLeft.Yes
                    : RightToLeft.No;
            }
            SetUserPaint(!Focused);
        }

        /// <summary>
        /// Formatting is applied again after Text is replaced, so the new content gets the
        /// alignment and indents.
        /// </summary>
        private void SetDisplayText()
        {
            Text = ReportDesignHelpers.ShortenDisplayText(ActualText);
            if (_textController != null)
            {
                var alignment = (ComponentAlignment) Enum.Parse(typeof(ComponentAlignment),
                    _textController.Style.TextAlign, true);
                SetFormatting(alignment, _textController.Style.PaddingLeft.ToTwips(),
                    _textController.Style.PaddingRight.ToTwips());
            }
        }

        /// <summary>
        /// Inverse of the shortening in SetDisplayText; it rebuilds the full text from what is
        /// shown.
        /// </summary>
        private void SetActualText()
        {
            ActualText = ReportDesignHelpers.ExpandShortenedText(Text);
        }

        private void InvalidateSelectionFrame()
        {
            var glyph = _textController.Designer.ControlGlyph as ControlBodyGlyph;
            if (glyph != null)
                _textController.Designer.BehaviorService.Invalidate(glyph.GetSelectionFrameBounds());
        }

        /// <summary>
        /// Applies paragraph format to the whole text through EM_SETPARAFORMAT, then restores the
        /// user's selection. Left alignment is sent in its own message; other alignments go with
        /// the indent message. Indents are in twips and are truncated to int, so 14.9 becomes 14.
        /// </summary>
        private void SetFormatting(ComponentAlignment alignment, float startIndent, float rightIndent)
        {
            var oldSelectionStart = SelectionStart;
            var oldSelectionLength = SelectionLength;
            SelectAll();
            var pf = new NativeMethods.PARAFORMAT2();
            bool alignmentSet = false;
            if (alignment == ComponentAlignment.Left)
            {
                pf.cbSize = Marshal.SizeOf(pf);
                pf.dwMask = NativeMethods.PFM_ALIGNMENT;
                pf.wAlignment = (short) alignment;
                NativeMethods.SendMessage(new HandleRef(this, Handle), NativeMethods.EM_SETPARAFORMAT, 0, ref pf);
                alignmentSet = true;
            }
            // When alignment was already sent, PFM_ALIGNMENT is left out of this mask, so only
            // indents and spacing change; for Center, for example, a single message sets alignment
            // and indents.
            pf.cbSize = Marshal.SizeOf(pf);
            pf.dwMask = NativeMethods.PFM_STARTINDENT | NativeMethods.PFM_RIGHTINDENT | NativeMethods.PFM_SPACEBEFORE |
                        NativeMethods.PFM_SPACEAFTER | (alignmentSet ? 0 : NativeMethods.PFM_ALIGNMENT);
            pf.wAlignment = (short) alignment;
            pf.dxStartIndent = (int) startIndent;
            pf.dxRightIndent = (int) rightIndent;
            NativeMethods.SendMessage(new HandleRef(this, Handle), NativeMethods.EM_SETPARAFORMAT, 0, ref pf);
            SelectionStart = oldSelectionStart;
            SelectionLength = oldSelectionLength;
        }

        private bool IsValueExpression()
        {
            var text = _textController.GetValueExpressionAsString().Trim();
            return text.Length > 0 && text.StartsWith("=");
        }

        /// <summary>
        /// Keeps the editor over the padded text area whenever the designer is resized.
        /// </summary>
        private void DesignerSizeChangedHandler(object? sender, EventArgs e)
        {
            if (_textController == null)
                return;
            Bounds = _textController.GetRenderingBounds();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Dispose may run more than once; later calls do nothing. Unsubscribing from
            // SizeChanged stops the designer from calling into a disposed editor, and base.Dispose
            // runs even if the unsubscribe throws.
            if (_isDisposed)
            {
                return;
            }
            try
            {
                if (disposing)
                {
                    if (_textController != null)
                    {
                        _textController.Designer.SizeChanged -= DesignerSizeChangedHandler;
                    }
                }
                _isDisposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Created on first use and then reused for validation and Direction evaluation.
        /// </summary>
        internal ExpressionEvaluator Evaluator =>
            expressionEvaluator ??= new ExpressionEvaluator(_textController.Designer.ReportItem);
    }

    /// <summary>
    /// Owns one TextEditor for a report item designer and controls when it is added, validated,
    /// written back and removed.
    /// </summary>
    internal class TextEditorController
    {
        private readonly TextEditor _editor;
        private bool _deactivating;
        private readonly IExpressionEvaluatorService _evaluatorService;

        public TextEditor Editor
        {
            get
            {
                return _editor;
            }
        }

        /// <summary>
        /// A new DesignStyle over the item's style is built on each access, so it always reflects
        /// the current style.
        /// </summary>
        public IStyle Style
        {
            get
            {
                return new DesignStyle(Designer.ReportItem.Style, _evaluatorService);
            }
        }

        public bool Focused
        {
            get
            {
                return Editor.Focused;
            }
        }

        private ITextEditorDesigner? TextDesigner
        {
            get
            {
                if (Designer is not ITextEditorDesigner td)
                {
                    return null;
                }
                return td;
            }
        }

        public ReportItemDesigner Designer { get; }

        /// <summary>
        /// The editor counts as active only while it is the designer's first child control.
        /// </summary>
        public bool Active
        {
            get
            {
                if (Designer == null || Designer.Controls.Count == 0)
                    return false;
                return Designer.Controls[0] is TextEditor;
            }
        }

        public TextEditorController(ReportItemDesigner textBoxDesigner, IExpressionEvaluatorService evaluatorService)
        {
            Designer = textBoxDesigner;
            _evaluatorService = evaluatorService;
            // Designer and the evaluator service are assigned before the editor is built, because
            // the TextEditor constructor reads Designer.
            _editor = new TextEditor(this);
        }

        public int GetTopPaddingShift()
        {
            var padding = Designer.StyleDesigner.ComputedStyle.Padding;
            return Designer.ConversionService.VerticalLengthToDisplayUnits(
                Designer.Evaluator.EvaluateAsLength(padding.Top));
        }

        private int GetBottomPaddingShift()
        {
            var padding = Designer.StyleDesigner.ComputedStyle.Padding;
            return Designer.ConversionService.VerticalLengthToDisplayUnits(
                Designer.Evaluator.EvaluateAsLength(padding.Bottom));
        }

        /// <summary>
        /// Shrinks the client rectangle by the evaluated top and bottom padding; a 0,0,100,40
        /// client area with top 4 and bottom 6 gives 0,4,100,30.
        /// </summary>
        public Rectangle GetRenderingBounds()
        {
            int topPaddingShift = GetTopPaddingShift();
            int bottomPaddingShift = GetBottomPaddingShift();
            return new Rectangle(Designer.ClientRectangle.X,
                Designer.ClientRectangle.Y + topPaddingShift,
                Designer.ClientRectangle.Width,
                Designer.ClientRectangle.Height - topPaddingShift - bottomPaddingShift);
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

        /// <summary>
        /// Adds the editor, loads the component value into it, focuses it and switches it to native
        /// painting; selectAll then selects all the text.
        /// </summary>
        public void ActivateEditor(bool selectAll)
        {
            Designer.Controls.Add(Editor);
            Editor.LostFocus += TextBoxDesignerLostFocus;
            Editor.SynchEditorWithComponent();
            _editor.Focus();
            _editor.Activate();
            if (selectAll)
                _editor.Select(0, _editor.TextLength);
        }

        /// <summary>
        /// Unsubscribes first, so a later ActivateEditor adds exactly one handler. It then saves
        /// without refocusing the designer and repaints the surface.
        /// </summary>
        private void TextBoxDesignerLostFocus(object? sender, EventArgs e)
        {
            Editor.LostFocus -= TextBoxDesignerLostFocus;
            DeactivateEditor(ExitType.Save, false, false);
            Designer.BehaviorService.Invalidate();
            InvalidateSelectionFrame();
        }

        private void InvalidateSelectionFrame()
        {
            Designer.BehaviorService.Invalidate(((ControlBodyGlyph)Designer.ControlGlyph).GetSelectionFrameBounds());
        }

        public void DeactivateEditor(ExitType exitType)
        {
            DeactivateEditor(exitType, true, false);
        }

        internal void DeactivateEditorImmediately()
        {
            DeactivateEditor(ExitType.Save, true, true);
        }

        /// <summary>
        /// A guard flag ignores nested calls while a deactivation is running. If the editor could
        /// not be closed because the user is correcting a value, it is re-activated through
        /// BeginInvoke after the current message.
        /// </summary>
        private void DeactivateEditor(ExitType exitType, bool activateSelectionFrame, bool force)
        {
            if (_deactivating)
                return;
            _deactivating = true;

            bool needsRecovery = !TryToDestroyInPlaceEditor(Designer, exitType, force);
            if (needsRecovery)
                Designer.BeginInvoke(new MethodInvoker(ActivateEditor));
            if (!needsRecovery && activateSelectionFrame)
                Designer.Focus();
            _deactivating = false;
        }

        /// <summary>
        /// Returns true when there is nothing to close or the editor was removed. Returns false
        /// only on Save when ValidateValue asks to keep editing. It acts only when the editor is
        /// the designer's single child control.
        /// </summary>
        private bool TryToDestroyInPlaceEditor(ReportItemDesigner designer, ExitType exitType, bool force)
        {
            if (designer == null)
                return true;

            if (designer.Controls.Count == 1)
            {
                if (designer.Controls[0] is TextEditor editor)
                {
                    // Cancel removes the editor without validating or writing back.
                    if (exitType == ExitType.Save && editor.ValidateValue(force))
                    {
                        designer.BehaviorService.Invalidate();
                        return false;
                    }
                    designer.Controls.Remove(editor);
                    designer.BehaviorService.Invalidate();
                }
            }
            return true;
        }

        public void SynchComponentWithEditor(string newValue)
        {
            if(TextDesigner == null)
                return;
            // The component is written only when the text differs from its current value.
            if (newValue != GetValueExpressionAsString())
            {
                TextDesigner?.SetValue(ExpressionInfo.FromString(newValue));
            }
        }

        /// <summary>
        /// Deletes like the Delete key: an empty selection at caret position 5 is widened to
        /// characters 5 to 6, and that range is then replaced. Passing 1 as wParam makes the
        /// replacement undoable.
        /// </summary>
        public void DeleteSelection()
        {
            NativeMethods.CHARRANGE srcChrg;
            srcChrg = new NativeMethods.CHARRANGE();

            NativeMethods.SendMessage(new HandleRef(this, Editor.Handle), NativeMethods.EM_EXGETSEL, 0, ref srcChrg);
            if (srcChrg.cpMin == srcChrg.cpMax)
            {
                // Select the next character
                srcChrg.cpMax = srcChrg.cpMax + 1;
                NativeMethods.SendMessage(new HandleRef(this, Editor.Handle), NativeMethods.EM_EXSETSEL, 0, ref srcChrg);
            }
            NativeMethods.SendMessage(new HandleRef(this, Editor.Handle), NativeMethods.EM_REPLACESEL, 1, 0);
        }

        public string GetValueExpressionAsString()
        {
            // Designers that do not implement ITextEditorDesigner are treated as holding an empty
            // value.
            if (TextDesigner == null)
                return String.Empty;
            return TextDesigner.GetValue();
        }
    }
}
