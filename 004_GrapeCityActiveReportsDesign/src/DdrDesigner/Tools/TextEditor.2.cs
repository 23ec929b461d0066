/*
 * In-place rich text box laid over a report item on the design surface to edit its value. A
 * TextEditorController supplies the designer, style and stored expression. The control keeps the
 * full text in ActualText and shows a shortened form in Text, converting through DesignerHelper in
 * SetActualText and SetDisplayText. SynchEditorWithComponent pulls layout, font, colours and
 * alignment from the component, ValidateValue pushes the edited text back, and keys or Ctrl+wheel
 * end editing through DeactivateEditor. UserPaint is on while the control is inactive and off
 * after Activate, so borders are drawn either in OnPaint or after the native paint in WndProc.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Drawing.Gdi;
using GrapeCity.ActiveReports.Rendering.Tools;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	internal partial class TextEditor : UnicodeRichTextBox
	{
		public TextEditor(TextEditorController textController)
		{
			ActualText = string.Empty;
			// Throws when the controller is null or its designer has no behavior service, since
			// border painting, wheel forwarding and selection-frame invalidation all go through
			// that service.
			if (textController?.Designer.BehaviorService == null)
			{
				throw new ArgumentNullException("textBoxDesigner");
			}
			 _textController = textController;
			if (_textController.Designer.Component?.Site != null)
			{
				// Without a site, uiService stays null and ValidateValue falls back to
				// MessageBox.Show.
				uiService = _textController.Designer.Component.Site.GetService(typeof(IUIService)) as IUIService;
			}
			else
			{
				uiService = null;
			}
			// A protected item still gets an editor, but the editor is hidden.
			if (DesignerHelper.IsItemProtected(_textController.Designer))
			{
				Visible = false;
			}

			Name = "uiEditor";
			Multiline = true;
			AllowDrop = false;
			// make control borderless when on designer surface
			BorderStyle = BorderStyle.None;
			ScrollBars = RichTextBoxScrollBars.Both;
			DetectUrls = false;
			SetStyle(ControlStyles.Opaque | ControlStyles.StandardClick | ControlStyles.Selectable | ControlStyles.StandardDoubleClick | ControlStyles.AllPaintingInWmPaint, true);
			// Keeps Bounds in step with the designer's size; the handler is removed again in
			// Dispose.
			_textController.Designer.SizeChanged += DesignerSizeChangedHandler;
			// Losing focus switches back to user painting, the inactive drawing mode.
			LostFocus += (_, _) =>
			{
				SetUserPaint(true);
			};
			CausesValidation = false;
		}

		protected override void WndProc(ref Message m)
		{
			// With Ctrl held, this message ends editing with a save and hands the high word of
			// WParam to the behavior service as a wheel delta, so Ctrl+wheel reaches the design
			// surface instead of scrolling the text; the base procedure never sees it.
			if (m.Msg == 0x20A && ((ModifierKeys & Keys.Control) == Keys.Control))
			{
				_textController.DeactivateEditor(ExitType.Save);
				var delta = NativeMethods.HiWord(m.WParam);
				_textController.Designer.BehaviorService.PreProcessMouseWheel(new MouseEventArgs(MouseButtons.None, 1, 0, 0, delta));
			}
			else
			{
				base.WndProc(ref m);
				// While active (UserPaint off) the native control paints itself, so borders are
				// drawn on top right after the native paint; when UserPaint is on, OnPaint draws
				// them instead.
				if(m.Msg == 0x000F && !GetStyle(ControlStyles.UserPaint))
				{
					using (var graphics = CreateGraphics())
					{
						PerformPaint(_textController, graphics, GetStyle(ControlStyles.UserPaint), true);
					}
				}
			}
		}

		internal void Activate()
		{
			// Turning UserPaint off hands painting to the native control and invalidates the
			// designer together with its children.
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

		private static void PerformPaint(TextEditorController textController, Graphics graphics, bool drawBackground, bool paintBorders)
		{
			// transparent painting - create transformation to make origin zero point matched with the parent control
			if (paintBorders)
			{
				// Shifts the origin by the designer's position in the adorner window and by the
				// controller's top padding shift, so borders computed for the designer land on
				// this control; a designer at (100, 40) with a shift of 5 moves the origin to
				// (-100, -45).
				var point = textController.Designer.BehaviorService.ControlToAdornerWindow(textController.Designer);
				graphics.TranslateTransform(-point.X, -point.Y);
				int topPaddingShift = textController.GetTopPaddingShift();
				graphics.TranslateTransform(0, -topPaddingShift);
			}
			DesignerHelper.RenderBorders(graphics, textController.Designer);
		}

		/// <summary>
		/// Returns true only when an invalid expression was reported and the user chose OK, leaving
		/// focus and a full selection in the editor so editing continues; otherwise the text, or on
		/// Cancel the component's stored expression, is written back and false is returned.
		/// </summary>
		internal bool ValidateValue(bool shouldShowErrorMessage)
		{
			// A nested call made while one is running returns false without doing anything.
			if (_validating)
			{
				return false;
			}
			_validating = true;
			if (_textController == null)
			{
				return false;
			}

			// Expands the shortened display text first so that validation and syncing use the full
			// value.
			SetActualText();
			if (!shouldShowErrorMessage && !Evaluator.IsValid(ExpressionInfo.FromString(ActualText)))
			{
				DialogResult result;
				if (uiService != null)
				{
					result = uiService.ShowMessage(string.Format(CommonResources.TextBoxValueErrorMessageFormat, ActualText),
						CommonResources.TextBoxValueErrorCaption, MessageBoxButtons.OKCancel);
				}
				else
				{
					result = MessageBox.Show(this, string.Format(CommonResources.TextBoxValueErrorMessageFormat, ActualText),
						CommonResources.TextBoxValueErrorCaption, MessageBoxButtons.OKCancel);
				}

				if (result == DialogResult.OK)
				{
					Focus();
					SelectAll();
					_validating = false;
					return true;
				}

				// Cancel discards the edit by reloading the component's current expression before
				// it is synced back.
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

			// Only a valid expression is shortened again for display; an invalid one keeps the
			// text as the user typed it.
			SetActualText();
			ExpressionInfo expression = ExpressionInfo.FromString(ActualText);
			if (Evaluator.IsValid(expression))
			{
				SetDisplayText();
			}

			base.OnLostFocus(e);
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Command keys run through OnKeyDown first, so F2, Alt+Enter, Escape and the Apps key
			// are caught before the base handling, and a handled key stops there.
			KeyEventArgs args = new KeyEventArgs(keyData);
			OnKeyDown(args);
			return args.Handled || base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Apps)
			{
				// The keyboard-invoked menu opens at point (0, 0), which PointToScreen maps to the
				// control's top-left corner on screen.
				ShowContextMenu(default(Point));
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.F2 || (e.Modifiers == Keys.Alt && e.KeyCode == Keys.Enter))
			{
				_textController.DeactivateEditor(ExitType.Save);
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Escape)
			{
				// Undoes changes for as long as the control's undo history allows before
				// cancelling, rolling the text back as far as that history reaches.
				while (CanUndo)
				{
					Undo();
				}
				_textController.DeactivateEditor(ExitType.Cancel);
				e.Handled = true;
			}
			else
			{
				base.OnKeyDown(e);
			}
		}

		// invalidate selection frame and update selection as needed
		protected override void OnGotFocus(EventArgs e)
		{
			// The selection frame is invalidated only when the item is selected and its glyph
			// cannot be moved; in either case the item then replaces the current selection.
			if (_textController.Designer.IsComponentSelected && !_textController.Designer.ControlGlyph.Behavior.CanMoveGlyph(_textController.Designer.ControlGlyph))
			{
				InvalidateSelectionFrame();
			}
			if (_textController.Designer.SelectionService != null)
			{
				_textController.Designer.SelectionService.SetSelectedComponents(new IComponent[] {_textController.Designer.ReportItem},
					SelectionTypes.Replace);
			}
			base.OnGotFocus(e);
		}

		// repaint selection frame in scrolling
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

		private void ShowContextMenu(Point point)
		{
			// The menu needs the control glyph's UI context and the item's site; if either is
			// missing, nothing is shown.
			if (_textController.Designer.ControlGlyph == null)
			{
				return;
			}

			var e = _textController.Designer.ReportItem;
			if (e == null)
			{
				return;
			}

			if (e.Site == null)
			{
				return;
			}

			var menuItems = e.Site.GetService(typeof(CoreUIService)) as CoreUIService;
			menuItems?.ShowContextMenu(_textController.Designer.ReportItem, _textController.Designer.ControlGlyph.UIContext, PointToScreen(point));
		}

		protected override object CreateRichEditOleCallback()
		{
			return new RichEditOleCallback();
		}

		public void SynchEditorWithComponent()
		{
			if (_textController == null)
			{
				return;
			}

			// While focused, the user's typed text wins over the component's value; otherwise the
			// editor reloads the stored expression.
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
			Font = DesignerHelper.CreateFontFrodalteVikStyles(_textController.Designer).ToNative();
			SelectionFont = Font;
			ForeColor = _textController.Style.Color.ToColor();

			// Enum.Parse ignores case here and throws if TextAlign names no ComponentAlignment
			// member.
			ComponentAlignment align =
				(ComponentAlignment)
					Enum.Parse(typeof(ComponentAlignment), _textController.Style.TextAlign, true);
			SetFormatting(align, _textController.Style.PaddingLeft.ToTwips(), _textController.Style.PaddingRight.ToTwips());
			if (IsValueExpression())
			{
				// when there is a value, disable RTL
				RightToLeft = RightToLeft.No;
			}
			else if (Evaluator.EvaluateAsString(_textController.Designer.ReportItem.Style.Direction).ToLower(CultureInfo.InvariantCulture) == "rtl")
			{
				// when there is no value and direction is RTL, enable RTL
				RightToLeft = RightToLeft.Yes;
			}
			else
			{
				// when there is no value and direction is LTR, disable RTL
				RightToLeft = RightToLeft.No;
			}

			// Focused means active, so user painting goes off; an unfocused editor turns it back
			// on.
			SetUserPaint(!Focused);
		}

		private void SetDisplayText()
		{
			Text = DesignerHelper.ShortenDisplayText(ActualText);
			// ensure formatting after changing text
			if (_textController != null)
			{
				ComponentAlignment align =
					(ComponentAlignment)
						Enum.Parse(typeof(ComponentAlignment), _textController.Style.TextAlign, true);
				SetFormatting(align, _textController.Style.PaddingLeft.ToTwips(), _textController.Style.PaddingRight.ToTwips());
			}
		}

		private void SetActualText()
		{
			ActualText = DesignerHelper.ExpandShortenedText(Text);
		}

		/// <summary>
		/// Invalidate selection frame in report item
		/// </summary>
		private void InvalidateSelectionFrame()
		{
			var bodyGlyph = _textController.Designer.ControlGlyph as Behavior.ControlBodyGlyph;
			if (bodyGlyph != null)
			{
				_textController.Designer.BehaviorService.Invalidate(bodyGlyph.GetSelectionFrameBounds());
			}
		}

		private void SetFormatting(ComponentAlignment align, float startIndent, float rightIndent)
		{
			// save user selection
			int selectionStart = SelectionStart;
			int selectionLength = SelectionLength;

			// select all to affect paragraph 
			SelectAll();

			// For Default alignment, an alignment-only message is sent first and the second
			// message then leaves the alignment flag out of its mask; any other alignment is set
			// together with the indents in a single message.
			NativeMethods.PARAFORMAT2 pf2 = new NativeMethods.PARAFORMAT2();
			bool isIndentChanged = false;
			if (align == ComponentAlignment.Default)
			{
				pf2.cbSize = Marshal.SizeOf(pf2);
				pf2.dwMask = NativeMethods.PFM_ALIGNMENT;
				pf2.wAlignment = (short) align;
				NativeMethods.SendMessage(new HandleRef(this, Handle), NativeMethods.EM_SETPARAFORMAT,
					0, ref pf2);
				isIndentChanged = true;
			}

			pf2.cbSize = Marshal.SizeOf(pf2);
			pf2.dwMask = 0xC3u | 
				(isIndentChanged ? 0u : NativeMethods.PFM_ALIGNMENT);
			pf2.wAlignment = (short) align;
			// Indents arrive in twips, converted from the style's left and right padding.
			pf2.dxStartIndent = (int)startIndent;
			pf2.dxRightIndent = (int)rightIndent;
			NativeMethods.SendMessage(new HandleRef(this, Handle), NativeMethods.EM_SETPARAFORMAT,
				0, ref pf2);

			// restore user selection
			SelectionStart = selectionStart;
			SelectionLength = selectionLength;
		}

		private bool IsValueExpression()
		{
			// A value counts as an expression when its trimmed text starts with '=': "  =Sum(1)"
			// does, while "Total" and an empty string do not.
			string text = _textController.GetValueExpressionAsString().Trim();
			return text.Length > 0 && text.StartsWith("=");
		}

		// make sure the designer size has been modified
		private void DesignerSizeChangedHandler(object sender, EventArgs e)
		{
			if (_textController == null)
			{
				return;
			}

			Bounds = _textController.GetRenderingBounds();
		}

		protected override void Dispose(bool disposing)
		{
			// Repeated calls return at once; the same flag turns OnLostFocus into a no-op after
			// disposal.
			if (_isDisposed)
			{
				return;
			}
			try
			{
				if (disposing)
				{
					// unhook the event handlers
					if (_textController != null)
					{
						_textController.Designer.SizeChanged -=
							 DesignerSizeChangedHandler;
					}
				}
				_isDisposed = true;
			}
			finally
			{
				// The base dispose runs even if unhooking the handler throws.
				base.Dispose(disposing);
			}
		}

		internal ExpressionEvaluator Evaluator
		{
			get
			{
				// Created on first access for the designer's report item and reused on later
				// accesses.
				return expressionEvaluator ?? (expressionEvaluator = new ExpressionEvaluator(_textController.Designer.ReportItem));
			}
		}

		/// <summary>
		/// Handed to the rich edit control by CreateRichEditOleCallback; every callback reports not
		/// implemented except QueryAcceptData.
		/// </summary>
		private sealed class RichEditOleCallback
		{
			private const uint E_NOTIMPL = 0x80004001;
			private const uint S_OK = 0;

			public uint ContextSensitiveHelp(bool fEnterMode)
			{
				return E_NOTIMPL;
			}

			public uint DeleteObject(IntPtr oleobj)
			{
				return E_NOTIMPL;
			}

			public uint GetClipboardData(IntPtr charRange, uint flags, IntPtr outDataObject)
			{
				return E_NOTIMPL;
			}

			public uint GetContextMenu(ushort seltype, IntPtr oleobj, IntPtr charrange, IntPtr hmenu)
			{
				return E_NOTIMPL;
			}

			public uint GetDragDropEffect(bool fDrag, uint grfKeyState, IntPtr pdwEffect)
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

			public uint QueryAcceptData(IntPtr lpdataobj, ref ushort lpcfFormat, uint reco, int fReally, IntPtr hMetaPict)
			{
				// Rewrites the requested clipboard format to plain text and accepts, so incoming
				// data is taken as text only.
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
	}
}
