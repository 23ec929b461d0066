/*
 * Hosts a rich-text box over a text report item on the design surface, so the item's value can be
 * edited in place. The full value is kept in ActualText, while the box shows a shortened form of
 * it. SynchEditorWithComponent loads the value, colours, bounds, font, paragraph format and
 * direction from the designer. ValidateValue, key handling and SynchComponentWithEditor check the
 * edited text and write it back. While the editor is unfocused, user painting is on and the
 * designer draws the text. Activate and focus hand drawing to the native control, and only the
 * border is painted over it after each WM_PAINT.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;

using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Subclass of UnicodeRichTextBox that edits the value expression of the report item owned by
    /// the TextItemDesigner it is built for.
    /// </summary>
    internal sealed class InPlaceTextEditor : UnicodeRichTextBox
    {
        /// <summary>
        /// Win32 message sent by DeleteSelection to replace the current selection; its wParam of 1
        /// makes the change undoable.
        /// </summary>
        private const int EM_REPLACESEL = 0x00C2;
        /// <summary>
        /// Paragraph-format mask bits that SetFormatting adds to its mask, so the space-before and
        /// space-after fields of the PARAFORMAT2 it builds are applied too, although it never
        /// assigns them.
        /// </summary>
        private const uint PFM_SPACEBEFORE = 0x40;
        private const uint PFM_SPACEAFTER = 0x80;

        /// <summary>
        /// Re-entry guard for ValidateValue, which can open a modal message box; a nested call
        /// returns false at once.
        /// </summary>
        bool _validating;
        TextItemDesigner textBoxDesigner;
        /// <summary>
        /// Message service from the component's site; when it is null, ValidateValue falls back to
        /// MessageBox.
        /// </summary>
        IUIService uiService = null;
        /// <summary>
        /// Set by Dispose; OnLostFocus checks it so no text processing runs on a disposed editor.
        /// </summary>
        private bool _isDisposed;
        public InPlaceTextEditor(TextItemDesigner textBoxDesigner)
        {
            // Starts non-null so comparisons and parsing of ActualText work before any sync has
            // run.
            this.ActualText = string.Empty;
            // The designer and its BehaviorService are used without null checks in WndProc and
            // PerformPaint, so both are required here.
            if (textBoxDesigner == null || textBoxDesigner.BehaviorService == null)
            {
                throw new ArgumentNullException("textBoxDesigner");
            }
            this.textBoxDesigner = textBoxDesigner;
            if (this.textBoxDesigner.Component != null && this.textBoxDesigner.Component.Site != null)
            {
                uiService = this.textBoxDesigner.Component.Site.GetService(typeof(IUIService)) as IUIService;
            }
            // Items that DesignerUtilities reports as protected get a hidden editor, so they
            // cannot be edited in place.
            if (DesignerUtilities.IsItemProtected(this.textBoxDesigner))
            {
                Visible = false;
            }

            this.Name = "uiEditor";
            this.Multiline = true;
            this.AllowDrop = false;
            this.BorderStyle = BorderStyle.None;
            this.ScrollBars = RichTextBoxScrollBars.Both;
            this.DetectUrls = false;
            // Opaque stops background erasing; UserPaint is not set here but switched by
            // SetUserPaint depending on focus.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint |
                ControlStyles.StandardDoubleClick |
                ControlStyles.Selectable |
                ControlStyles.StandardClick |
                ControlStyles.Opaque, true);
            // Keeps Bounds matching the designer's rendering bounds; the handler is removed in
            // Dispose.
            this.textBoxDesigner.SizeChanged += DesignerSizeChangedHandler;
            // Losing focus returns drawing to the designer, so the item looks like the other text
            // controls again.
            this.LostFocus += ((sender, args) => this.SetUserPaint(true));
            // A change of text selection can change which designer commands are enabled, so their
            // state is refreshed.
            this.SelectionChanged += ((sender, args) =>
            {
                if (textBoxDesigner.CommandsStatus != null)
                {
                    textBoxDesigner.CommandsStatus.InvalidateCommandsState();
                }
            });

            // Leaving focus raises no WinForms validation; checking is done only through explicit
            // ValidateValue calls.
            this.CausesValidation = false;
        }

        protected override void WndProc(ref Message m)
        {
            // Ctrl+wheel is not scrolled inside the box. The editor is first saved and closed,
            // then the wheel delta (the high word of WParam, 120 per notch) is passed to the
            // behavior service as a plain MouseEventArgs.
            if (m.Msg == NativeConstants.WM_MOUSEWHEEL && (ModifierKeys & Keys.Control) == Keys.Control)
            {
                // flush the existing editor
                this.textBoxDesigner.DeactivateEditor(ExitType.Save);
                var distance = NativeMethods.HiWord(m.WParam);
                this.textBoxDesigner.BehaviorService.PreProcessMouseWheel(new MouseEventArgs(MouseButtons.None, 1, 0, 0, distance));
                return;
            }
            base.WndProc(ref m);
            //paint the editor user paint when WM_PAINT happening
            //to resolve the not refresh issue, using the invalidate in the nativewindow did.
            if (m.Msg == NativeConstants.WM_PAINT && !GetStyle(ControlStyles.UserPaint))
            {
                using (var g = this.CreateGraphics())
                {
                    PerformPaint(this.textBoxDesigner, g, GetStyle(ControlStyles.UserPaint), true);
                }
            }
        }

        // sets the text controls paint mode
        // to ensure that all text controls look exactly the same
        internal void Activate()
        {
            // Called when editing begins; the native rich-edit control then draws the text itself.
            this.SetUserPaint(false);
        }

        // sets the text controls paint mode
        // to ensure that all text controls look exactly the same
        private void SetUserPaint(bool value)
        {
            // When user painting is switched off, the designer is invalidated so that what it drew
            // is repainted around the now natively drawn editor.
            SetStyle(ControlStyles.UserPaint, value);
            if (value == false)
            {
                textBoxDesigner.Invalidate(true);
            }
        }

        // renders the text Editor as well as its border
        protected override void OnPaint(PaintEventArgs e)
        {
            // Runs only when UserPaint is on, so PerformPaint gets true and the designer renders
            // the text as well as the border.
            base.OnPaint(e);
            PerformPaint(textBoxDesigner, e.Graphics, GetStyle(ControlStyles.UserPaint), true);
        }

        // renders the text Editor as well as its border
        internal static void PerformPaint(TextItemDesigner textBoxDesigner,
                                             Graphics graphics,
                                             bool userPaint,
                                             bool needsTranslate)
        {
            // The designer draws in adorner-window coordinates, and the editor sits at the
            // designer's origin shifted down by the top padding. For example, with the designer at
            // (100, 40) and a top pad of 3, the designer point (100, 43) lands at the editor's (0,
            // 0).
            if (needsTranslate)
            {
                // translate the origin to the controls origin
                var origin = textBoxDesigner.BehaviorService.ControlToAdornerWindow(textBoxDesigner);
                graphics.TranslateTransform(-origin.X, -origin.Y);
                var topPad = textBoxDesigner.GetTopPaddingShift();
                graphics.TranslateTransform(0.0f, -1 * topPad);
            }
            if (userPaint)
            {
                textBoxDesigner.RenderText(graphics);
            }
            // paint the selection border
            DesignerUtilities.RenderBorders(graphics, textBoxDesigner);
        }
        /// <summary>
        /// Full, unshortened value text; Text holds only the form produced by
        /// DesignerUtilities.ShortenDisplayText.
        /// </summary>
        private string ActualText { get; set; }

        /// <summary>
        /// Returns true only when the text is invalid and the user picks OK; the editor then keeps
        /// focus with all text selected so it can be corrected. Otherwise the text is saved and
        /// false is returned. Cancel first resets ActualText to the stored value, so the save that
        /// follows writes nothing. With force set, the expression check is skipped.
        /// </summary>
        internal bool ValidateValue(bool force)
        {
            if (_validating)
            {
                return false;
            }
            _validating = true;

            if (textBoxDesigner == null)
            {
                return false;
            }

            SetActualText();
            // Check for valid text
            if (!force && !Evaluator.IsValid(ExpressionInfo.FromString(ActualText)))
            {
                DialogResult result;
                if (uiService != null)
                {
                    result = uiService.ShowMessage(
                        string.Format(CultureInfo.CurrentCulture, CommonResources.TextBoxValueErrorMessageFormat, ActualText),
                        CommonResources.TextBoxValueErrorCaption,
                        MessageBoxButtons.OKCancel);
                }
                else
                {
                    result = MessageBox.Show(this,
                                                string.Format(CultureInfo.CurrentCulture,
                                                            CommonResources.TextBoxValueErrorMessageFormat,
                                                            ActualText),
                                                CommonResources.TextBoxValueErrorCaption, MessageBoxButtons.OKCancel);
                }

                if (result == DialogResult.OK)
                {
                    this.Focus();
                    SelectAll();
                    _validating = false;
                    return true;
                }
                else
                {
                    //reset the shown the text to original one
                    ActualText = textBoxDesigner.GetValueExpressionAsString();
                }
            }

            // Save text immediately
            SynchComponentWithEditor();
            _validating = false;
            return false;
        }

        /// <summary>
        /// Rebuilds ActualText from the visible text; only valid text is re-shortened for display,
        /// so invalid input stays as typed.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            if (_isDisposed)
            {
                return;
            }
            SetActualText();
            var expInfo = ExpressionInfo.FromString(ActualText);
            if (Evaluator.IsValid(expInfo))
            {
                SetDisplayText();
            }
            base.OnLostFocus(e);
        }
        // this method is used to pre process any accelerator keys (keyCode) that
        // the Editor receives
        protected override bool ProcessCmdKey(ref Message m, Keys keyData)
        {
            var args = new KeyEventArgs(keyData);
            this.OnKeyDown(args);

            // skip kepress event - ESCAPE & ENTER shouldn't appear in RTF editor
            return args.Handled || base.ProcessCmdKey(ref m, keyData);
        }
        //Process the key based on the keyCode
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // The Apps key has no mouse position, so the menu opens at the editor's client origin.
            if (e.KeyCode == Keys.Apps)
            {
                ShowContextMenu(new Point());
                e.Handled = true;
            }
            else if ((e.KeyCode == Keys.F2) || ((e.Modifiers == Keys.Alt) && (e.KeyCode == Keys.Enter)))
            {
                // F2 or Alt+Enter ends editing and keeps the changes.
                textBoxDesigner.DeactivateEditor(ExitType.Save);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Escape)
            {
                // Escape undoes every step in the control's undo history before cancelling,
                // restoring the text the editor opened with.
                while (CanUndo)
                {
                    Undo();
                }
                textBoxDesigner.DeactivateEditor(ExitType.Cancel);
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        // on getting the focus raise a selection changed event so
        // that the right click works
        protected override void OnGotFocus(EventArgs e)
        {
            // When the item is selected but its glyph cannot be moved, the selection frame area is
            // repainted on focus.
            if (this.textBoxDesigner.IsComponentSelected == true && !textBoxDesigner.ControlGlyph.Behavior.CanMoveGlyph(textBoxDesigner.ControlGlyph))
            {
                this.InvalidateSelectionFrame();
            }
            if (textBoxDesigner.SelectionService != null)
            {
                // Makes the report item the only selected component, so the context menu and
                // commands act on it.
                textBoxDesigner.SelectionService.SetSelectedComponents(new IComponent[] {
                    textBoxDesigner.ReportItem
                }, SelectionTypes.Replace);
            }
            base.OnGotFocus(e);
        }

        protected override void OnVScroll(EventArgs e)
        {
            // Scrolling moves the native content, so the whole control is invalidated to redraw
            // the border.
            Invalidate();
            base.OnVScroll(e);
        }

        // displaying the context menu for the editor
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ShowContextMenu(new Point(e.X, e.Y));
            }
            base.OnMouseUp(e);
        }

        // displaying the context menu for the editor
        private void ShowContextMenu(Point point)
        {
            if (textBoxDesigner.ControlGlyph != null)
            {
                if (textBoxDesigner.ReportItem != null)
                {
                    if (textBoxDesigner.ReportItem.Site != null)
                    {
                        if (textBoxDesigner.ReportItem.Site.GetService(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.CoreUIService)) is GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.CoreUIService uiService)
                            uiService.ShowContextMenu(textBoxDesigner.ReportItem, textBoxDesigner.ControlGlyph.UIContext, PointToScreen(point));
                    }
                }
            }
        }
        // Kills the RTFController from drag & drop operations
        protected override object CreateRichEditOleCallback()
        {
            // Replaces the default OLE callback with one that refuses most OLE requests and
            // accepts pasted data only as plain text.
            return new RichEditOleCallback();
        }
        #region Internal implementation
        // syncs the bound controls value with the editor
        public void SynchComponentWithEditor()
        {
            if (this.textBoxDesigner == null)
                return;
            if (ActualText != this.textBoxDesigner.GetValueExpressionAsString())
            {
                textBoxDesigner.SetShadowProperty("Value", ExpressionInfo.FromString(ActualText));
            }
        }

        // syncs the editor with the components state if changed
        public void SynchEditorWithComponent()
        {
            if (this.textBoxDesigner == null)
                return;
            this.textBoxDesigner.InitializeRenderingProperties();
            // While focused, the user's typing is kept and only re-expanded; when not focused, the
            // stored value replaces the text.
            if (Focused)
            {
                SetActualText();
            }
            else
            {
                ActualText = textBoxDesigner.GetValueExpressionAsString();
            }
            SetDisplayText();
            this.BackColor = this.textBoxDesigner.GetDesignerBackColor();
            Bounds = textBoxDesigner.GetRenderingBounds();
            this.Font = this.textBoxDesigner.Font;
            this.SelectionFont = this.Font;
            this.ForeColor = this.textBoxDesigner.ForeColor;

            SetFormatting(textBoxDesigner.Alignment, textBoxDesigner.Padding);

            // Text starting with "=" is always shown left to right. Otherwise Style.Direction
            // "rtl", in any case, gives right to left, and other non-empty values give left to
            // right. An empty direction leaves RightToLeft unchanged.
            if (IsValueExpression())
            {
                this.RightToLeft = RightToLeft.No;
            }
            else
            {
                string direction = Evaluator.EvaluateAsString(((ReportItem)textBoxDesigner.ReportItem).Style.Direction);
                if (!string.IsNullOrEmpty(direction))
                {
                    if (direction.ToLower(CultureInfo.InvariantCulture) == "rtl")
                        this.RightToLeft = RightToLeft.Yes;
                    else
                        this.RightToLeft = RightToLeft.No;
                }
            }

            //user paint should be set here before the control gets focus
            this.SetUserPaint(!Focused);
        }

        // Deletes the selection, i.e. goes one more step
        // forward when the selection is 0
        public void DeleteSelection()
        {
            var range = new NativeMethods.CHARRANGE();
            NativeMethods.SendMessage(new HandleRef(this, this.Handle), NativeConstants.EM_EXGETSEL, 0, ref range);
            if (range.cpMin == range.cpMax)
            {
                range.cpMax = range.cpMax + 1;
                NativeMethods.SendMessage(new HandleRef(this, this.Handle), NativeConstants.EM_EXSETSEL, 0, ref range);
            }
            NativeMethods.SendMessage(new HandleRef(this, this.Handle), EM_REPLACESEL, 1, 0);
        }

        // sets the text property of the editor
        private void SetDisplayText()
        {
            // Replacing Text replaces the content, so paragraph formatting is applied again to the
            // new content.
            this.Text = DesignerUtilities.ShortenDisplayText(ActualText);

            if (textBoxDesigner != null)
            {
                this.SetFormatting(textBoxDesigner.Alignment, textBoxDesigner.Padding);
            }
        }

        private void SetActualText()
        {
            // Reverse of the shortening used in SetDisplayText, so ActualText again holds the full
            // value.
            ActualText = DesignerUtilities.ExpandShortenedText(this.Text);
        }

        private void InvalidateSelectionFrame()
        {
            // Only a ControlBodyGlyph exposes selection-frame bounds; other glyph types trigger no
            // repaint.
            if (textBoxDesigner.ControlGlyph is ControlBodyGlyph controlGlyph)
            {
                var bounds = controlGlyph.GetSelectionFrameBounds();
                textBoxDesigner.BehaviorService.Invalidate(bounds);
            }
        }

        // sets the visual attributes to the editor
        private void SetFormatting(ComponentAlignment alignment, TextItemDesigner.ComponentPadding padding)
        {
            // The current selection is saved because SelectAll is used to format every paragraph,
            // and it is restored at the end.
            int start = this.SelectionStart;
            int length = this.SelectionLength;
            //SelectAll
            this.SelectAll();
            var pf = new NativeMethods.PARAFORMAT2();
            var setAlign = false;
            // Default alignment is sent in its own EM_SETPARAFORMAT. setAlign then drops the
            // alignment bit from the second message, so it is not sent twice. Any other alignment,
            // such as Center, goes out in one message together with the indents.
            if (alignment == ComponentAlignment.Default)
            {
                pf.cbSize = Marshal.SizeOf(pf);
                pf.dwMask = NativeConstants.PFM_ALIGNMENT;
                pf.wAlignment = (short)alignment;
                NativeMethods.SendMessage(new HandleRef(this, this.Handle), NativeConstants.EM_SETPARAFORMAT, 0, ref pf);
                setAlign = true;
            }

            //setting the alignment of the text
            pf.cbSize = Marshal.SizeOf(pf);
            pf.dwMask = NativeConstants.PFM_STARTINDENT | NativeConstants.PFM_RIGHTINDENT | PFM_SPACEBEFORE | PFM_SPACEAFTER |
															(setAlign ? 0u : NativeConstants.PFM_ALIGNMENT);
            pf.wAlignment = (short)alignment;
            // Left and right padding become the start and right paragraph indents, truncated to
            // whole numbers.
            pf.dxStartIndent = (int)(padding.Left);
            pf.dxRightIndent = (int)padding.Right;
            NativeMethods.SendMessage(new HandleRef(this, this.Handle), NativeConstants.EM_SETPARAFORMAT, 0, ref pf);

            //setting the selection back to the old values
            this.SelectionStart = start;
            this.SelectionLength = length;
        }

        private bool IsValueExpression()
        {
            // Example: " =Fields!Name.Value" trims to a string starting with "=" and counts as an
            // expression; "Hello" or an empty string does not.
            string val = this.textBoxDesigner.GetValueExpressionAsString().Trim();
            return val.Length > 0 && val.StartsWith("=");
        }

        #endregion

        /// <summary>
        /// Matches the editor's bounds to the designer's rendering bounds whenever the designer is
        /// resized.
        /// </summary>
        void DesignerSizeChangedHandler(object sender, EventArgs e)
        {
            if (this.textBoxDesigner == null)
                return;

            Bounds = textBoxDesigner.GetRenderingBounds();
        }

        /// <summary>
        /// Dispose runs only once. The handler is removed only on explicit disposal, and
        /// base.Dispose always runs thanks to finally.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }
            try
            {
                if (disposing && textBoxDesigner != null)
                {
                    textBoxDesigner.SizeChanged -= DesignerSizeChangedHandler;
                }
                _isDisposed = true;
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        ExpressionEvaluatorHelper expressionEvaluator;
        internal ExpressionEvaluatorHelper Evaluator
        {
            // Created on first use for the report item and reused afterwards.
            get { return expressionEvaluator ?? (expressionEvaluator = new ExpressionEvaluatorHelper(textBoxDesigner.ReportItem)); }
        }

        /// <summary>
        /// Callback given to the rich-edit control. Every method returns E_NOTIMPL except
        /// QueryAcceptData, which accepts incoming data but asks for it in text format.
        /// </summary>
        private sealed class RichEditOleCallback : IRichEditOleCallback
        {
            private const uint E_NOTIMPL = 0x80004001;
            private const uint S_OK = 0;

            public uint ContextSensitiveHelp(bool fEnterMode)
            {
                return E_NOTIMPL;
            }

            public uint DeleteObject(IntPtr lpoleobj)
            {
                return E_NOTIMPL;
            }

            public uint GetClipboardData(IntPtr lpchrg, uint reco, IntPtr lplpdataobj)
            {
                return E_NOTIMPL;
            }

            public uint GetContextMenu(ushort seltype, IntPtr lpoleobj, IntPtr lpchrg, IntPtr lphmenu)
            {
                return E_NOTIMPL;
            }

            public uint GetDragDropEffect(bool fDrag, uint grfKeyState, IntPtr pdwEffects)
            {
                return E_NOTIMPL;
            }

            public uint GetInPlaceContext(IntPtr lplpFrame, IntPtr lplpDoc, IntPtr lpFrameInfo)
            {
                return E_NOTIMPL;
            }

            public uint GetNewStorage(IntPtr lplpstg)
            {
                return E_NOTIMPL;
            }

            // accept pasted data as plain text only
            public uint QueryAcceptData(IntPtr dataObject, ref ushort lpcfFormat, uint reco, int fReally, IntPtr hMetaPict)
            {
                // Overwriting the requested clipboard format with the text format makes the
                // control take the data as plain text; S_OK lets the paste go ahead.
                lpcfFormat = (ushort)DataFormats.GetFormat(DataFormats.Text).Id;
                return S_OK;
            }

            public uint QueryInsertObject(IntPtr lpclsid, IntPtr lpstg, int cp)
            {
                return E_NOTIMPL;
            }

            public uint ShowContainerUI(bool fShow)
            {
                return E_NOTIMPL;
            }
        }

        /// <summary>
        /// COM declaration of the native callback interface. The methods must keep this order,
        /// which sets the vtable layout. PreserveSig makes each HRESULT come back as a uint instead
        /// of being turned into an exception.
        /// </summary>
        [ComImport()]
        [Guid("00020d03-0000-0000-c000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IRichEditOleCallback
        {
            [PreserveSig]
            uint GetNewStorage(IntPtr lplpstg);

            [PreserveSig]
            uint GetInPlaceContext(IntPtr lplpFrame, IntPtr lplpDoc, IntPtr lpFrameInfo);

            [PreserveSig]
            uint ShowContainerUI([MarshalAs(UnmanagedType.Bool)] bool fShow);

            [PreserveSig]
            uint QueryInsertObject(IntPtr lpclsid, IntPtr lpstg, int cp);

            [PreserveSig]
            uint DeleteObject(IntPtr lpoleobj);

            [PreserveSig]
            uint QueryAcceptData(IntPtr dataObject, ref UInt16 lpcfFormat, UInt32 reco, int fReally, IntPtr hMetaPict);

            [PreserveSig]
            uint ContextSensitiveHelp([MarshalAs(UnmanagedType.Bool)] bool fEnterMode);

            [PreserveSig]
            uint GetClipboardData(IntPtr lpchrg, uint reco, IntPtr lplpdataobj);

            [PreserveSig]
            uint GetDragDropEffect([MarshalAs(UnmanagedType.Bool)] bool fDrag, uint grfKeyState, IntPtr pdwEffects);

            [PreserveSig]
            uint GetContextMenu(ushort seltype, IntPtr lpoleobj, IntPtr lpchrg, IntPtr lphmenu);
        }
    }
}
