/*
 * Provides an in-place rich text editor for a text report item on a design surface. The typed
 * value expression lives in ActualText, apart from the shortened Text the control shows;
 * SetActualText expands Text into ActualText and SetDisplayText shortens it back. ValidateValue
 * and SynchComponentWithEditor write ActualText into the designer's "Value" shadow property.
 * SynchEditorWithComponent reads the value, font, colours, bounds, alignment, padding and
 * direction back from the designer. When the editor is not focused it switches to user paint and
 * the designer draws the item through PerformPaint; Activate returns painting to the native
 * control for editing.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.Enterprise.Data.Expressions;
using DialogResult = System.Windows.Forms.DialogResult;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using NativeMethods = GrapeCity.ActiveReports.Design.DdrDesigner.NativeMethods;
	internal sealed partial class RichTextItemEditor : UnicodeRichTextBox
	{
		/// <summary>
		/// Win32 window and rich edit message ids, used by WndProc and by the SendMessage calls in
		/// DeleteSelection and SetFormatting.
		/// </summary>
		private const int WM_PAINT = 0x000F;
		private const int WM_MOUSEWHEEL = 0x020A;
		private const int EM_REPLACESEL = 0x00C2;
		private const int EM_EXGETSEL = 0x0434;
		private const int EM_EXSETSEL = 0x0437;
		private const int EM_SETPARAFORMAT = 0x0447;

		/// <summary>
		/// PARAFORMAT2 mask bits that tell EM_SETPARAFORMAT which fields of the structure to apply.
		/// </summary>
		private const int PFM_STARTINDENT = 0x01;
		private const int PFM_RIGHTINDENT = 0x02;
		private const int PFM_ALIGNMENT = 0x08;
		private const int PFM_SPACEBEFORE = 0x40;
		private const int PFM_SPACEAFTER = 0x80;

		private readonly TextItemDesigner textBoxDesigner;
		private readonly IUIService uiService;
		/// <summary>
		/// Created on first use by the Evaluator property and reused after that.
		/// </summary>
		private ExpressionEvaluator expressionEvaluator;
		/// <summary>
		/// Set while ValidateValue runs, so a nested call returns false at once instead of showing
		/// a second message box.
		/// </summary>
		private bool _validating;
		/// <summary>
		/// Set by Dispose; OnLostFocus checks it and does nothing after disposal.
		/// </summary>
		private bool _isDisposed;

		/// <summary>The value expression as typed, kept apart from the displayed text.</summary>
		private string ActualText { get; set; }

		public RichTextItemEditor(TextItemDesigner textBoxDesigner) : base()
		{
			// Assigned before the null check so that ActualText is never null, even when a later
			// step throws.
			ActualText = string.Empty;

			// BehaviorService is required because PerformPaint and the Ctrl+wheel path both call
			// it.
			if (textBoxDesigner == null || textBoxDesigner.BehaviorService == null)
				throw new ArgumentNullException("textBoxDesigner");

			this.textBoxDesigner = textBoxDesigner;

			// When the component has no site, uiService stays null and ValidateValue falls back to
			// MessageBox.Show.
			if (this.textBoxDesigner.Component != null && this.textBoxDesigner.Component.Site != null)
				uiService = this.textBoxDesigner.Component.Site.GetService(typeof(IUIService)) as IUIService;
			else
				uiService = null;

			// Protected items get a hidden editor.
			if (DesignerHelper.IsItemProtected(this.textBoxDesigner))
				Visible = false;

			Name = "uiEditor";
			this.Multiline = true;
			this.AllowDrop = false;
			this.BorderStyle = BorderStyle.None;
			this.ScrollBars = RichTextBoxScrollBars.Both;
			DetectUrls = false;

			// Opaque and AllPaintingInWmPaint skip background erasing; whether the control or the
			// designer draws the content is decided by the UserPaint style that SetUserPaint
			// toggles.
			this.SetStyle(
				ControlStyles.Opaque |
				ControlStyles.StandardClick |
				ControlStyles.Selectable |
				ControlStyles.StandardDoubleClick |
				ControlStyles.AllPaintingInWmPaint,
				true);

			// Removed again in Dispose.
			this.textBoxDesigner.SizeChanged += new EventHandler(this.DesignerSizeChangedHandler);
			// Once focus leaves, the designer's own rendering takes over from the native rich edit
			// painting.
			this.LostFocus += delegate(object sender, EventArgs e)
			{
				this.SetUserPaint(true);
			};

			// A changed selection can change which commands apply, so their state is refreshed.
			this.SelectionChanged += delegate(object sender, EventArgs e)
			{
				if (textBoxDesigner.CommandsStatus != null)
					textBoxDesigner.CommandsStatus.InvalidateCommandsState();
			};

			this.CausesValidation = false;
		}

		protected override void WndProc(ref Message m)
		{

			if (m.Msg == WM_MOUSEWHEEL)
			{
				if ((ModifierKeys & Keys.Control) == Keys.Control)
				{
					//In case with zooming we do not want to change our RichTextbox size -> thats why we deactivate the current editor and start a new one after wheel operation		
					textBoxDesigner.DeactivateEditor(ExitType.Save);
					// The high word of wParam is the signed wheel delta, for example 120 for one
					// notch up and -120 for one notch down; the short cast keeps the sign.
					short z = (short)NativeMethods.HiWord(m.WParam);

					MouseEventArgs e = new MouseEventArgs(MouseButtons.None, 1, 0, 0, z);

					textBoxDesigner.BehaviorService.PreProcessMouseWheel(e);
					// Returning here skips base.WndProc, so the editor itself does not scroll on
					// Ctrl+wheel.
					return;
				}
			}

			base.WndProc(ref m);

			// While editing, UserPaint is off and the native control paints; the designer borders
			// are then drawn on top, and renderRichText is false, so only the borders are drawn.
			if (m.Msg == WM_PAINT && !GetStyle(ControlStyles.UserPaint))
			{
				using (Graphics graphics = CreateGraphics())
				{
					PerformPaint(textBoxDesigner, graphics, GetStyle(ControlStyles.UserPaint), true);
				}
			}
		}

		internal void Activate()
		{
			// Editing needs native painting, so user paint is turned off.
			SetUserPaint(false);
		}

		private void SetUserPaint(bool value)
		{
			// With true, OnPaint draws the designer's rendering; with false, the native control
			// paints and the whole designer is invalidated.
			SetStyle(ControlStyles.UserPaint, value);
			if (!value)
			{
				//invalidate to avoid blinking when moving powerbars of rtf:
				textBoxDesigner.Invalidate(true);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// OnPaint runs only while UserPaint is on, so the designer renders both the text and
			// the borders here.
			PerformPaint(textBoxDesigner, e.Graphics, GetStyle(ControlStyles.UserPaint), true);
		}

		/// <summary>
		/// Draws the designer's text and borders into graphics. With shiftOrigin, coordinates are
		/// moved from the adorner window onto this control; for example, a designer at (100,50)
		/// with a top padding shift of 3 gets a translation of (-100,-53).
		/// </summary>
		internal static void PerformPaint(TextItemDesigner textBoxDesigner, Graphics graphics, bool renderRichText, bool shiftOrigin)
		{
			if (shiftOrigin)
			{
				Point p = textBoxDesigner.BehaviorService.ControlToAdornerWindow(textBoxDesigner);
				graphics.TranslateTransform(-p.X, -p.Y);

				int topShift = textBoxDesigner.GetTopPaddingShift();
				graphics.TranslateTransform(0, -topShift);
			}

			if (renderRichText)
			{
				textBoxDesigner.RenderText(graphics);
			}

			DesignerHelper.RenderBorders(graphics, textBoxDesigner);
		}

		/// <summary>
		/// Returns true only when the value is invalid and the user picks OK to keep editing; the
		/// text is then refocused and fully selected. In every other case the value is written
		/// through SynchComponentWithEditor and the method returns false. On Cancel, ActualText
		/// first reverts to the designer's current value.
		/// </summary>
		internal bool ValidateValue(bool annoyingMessageBoxesDisabled)
		{
			if (_validating)
				return false;

			_validating = true;

			if (textBoxDesigner == null) return false;

			SetActualText();

			if (!annoyingMessageBoxesDisabled &&
				!Evaluator.IsValid(ExpressionInfo.FromString(ActualText)))
			{
				DialogResult retry;
				if (uiService != null)
				{
					retry = uiService.ShowMessage(
						string.Format(CommonResources.TextBoxValueErrorMessageFormat, ActualText),
						CommonResources.TextBoxValueErrorCaption,
						MessageBoxButtons.OKCancel);
				}
				else
				{
					retry = MessageBox.Show(this,
					string.Format(CommonResources.TextBoxValueErrorMessageFormat, ActualText),
					CommonResources.TextBoxValueErrorCaption,
					MessageBoxButtons.OKCancel);
				}

				if (retry == DialogResult.OK)
				{
					Focus();
					SelectAll();
					_validating = false;
					return true;
				}
				else
				{
					// After this revert, SynchComponentWithEditor finds no difference and writes
					// nothing.
					ActualText = textBoxDesigner.GetValueExpressionAsString();
				}
			}

			SynchComponentWithEditor();
			_validating = false;
			return false;
		}

		/// <summary>
		/// Rich edit OLE callback that returns E_NOTIMPL for every request except QueryAcceptData.
		/// </summary>
		private sealed class RichEditOleCallback : IRichEditOleCallback
		{
			public RichEditOleCallback()
			{
			}

			public uint ContextSensitiveHelp(bool fEnterMode)
			{
				return 0x80004001 /*E_NOTIMPL*/;
			}

			public uint DeleteObject(IntPtr precOb)
			{
				return 0x80004001 /*E_NOTIMPL*/;
			}

			public uint GetClipboardData(IntPtr pchrg, uint reco, IntPtr ppDataObject)
			{
				return 0x80004001 /*E_NOTIMPL*/;
			}

			public uint GetContextMenu(ushort seltype, IntPtr lpole, IntPtr chrg, IntPtr hmenu)
			{
				return 0x80004001 /*E_NOTIMPL*/;
			}

			public uint GetDragDropEffect(bool fDrag, uint grfKeyState, IntPtr pdwEffect)
			{
				return 0x80004001 /*E_NOTIMPL*/;
			}

			public uint GetInPlaceContext(IntPtr ppFrame, IntPtr ppDoc, IntPtr lpFrameInfo)
			{
				return 0x80004001 /*E_NOTIMPL*/;
			}

			public uint GetNewStorage(IntPtr ppstg)
			{
				return 0x80004001 /*E_NOTIMPL*/;
			}

			/// <summary>
			/// Sets the requested clipboard format to plain text and accepts, so pasted or dropped
			/// data is taken in that format.
			/// </summary>
			public uint QueryAcceptData(IntPtr lpdataobj, ref ushort lpcfFormat, uint reco, int fReally, IntPtr hMetaPict)
			{
				// The format id is narrowed to the 16-bit field; unchecked prevents an overflow
				// exception.
				ushort textType = unchecked((ushort)DataFormats.GetFormat(DataFormats.Text).Id);
				lpcfFormat = textType;
				return 0 /*S_OK*/;
			}

			public uint QueryInsertObject(IntPtr lpclsid, IntPtr lpstg, int cp)
			{
				return 0x80004001 /*E_NOTIMPL*/;
			}

			public uint ShowContainerUI(bool fShow)
			{
				return 0x80004001 /*E_NOTIMPL*/;
			}
		}

		/// <summary>
		/// The rich edit control's OLE callback interface; the methods keep its vtable order.
		/// </summary>
		[ComImport]
		[Guid("00020d03-0000-0000-c000-000000000046")]
		[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		private interface IRichEditOleCallback
		{
			/// <summary>
			/// PreserveSig hands the HRESULT back as a uint instead of turning failure codes into
			/// exceptions.
			/// </summary>
			[PreserveSig]
			uint GetNewStorage(IntPtr ppstg);

			[PreserveSig]
			uint GetInPlaceContext(IntPtr ppFrame, IntPtr ppDoc, IntPtr lpFrameInfo);

			[PreserveSig]
			uint ShowContainerUI([MarshalAs(UnmanagedType.Bool)] bool fShow);

			[PreserveSig]
			uint QueryInsertObject(IntPtr lpclsid, IntPtr lpstg, int cp);

			[PreserveSig]
			uint DeleteObject(IntPtr precOb);

			[PreserveSig]
			uint QueryAcceptData(IntPtr lpdataobj, ref ushort lpcfFormat, uint reco, int fReally, IntPtr hMetaPict);

			[PreserveSig]
			uint ContextSensitiveHelp([MarshalAs(UnmanagedType.Bool)] bool fEnterMode);

			[PreserveSig]
			uint GetClipboardData(IntPtr pchrg, uint reco, IntPtr ppDataObject);

			[PreserveSig]
			uint GetDragDropEffect([MarshalAs(UnmanagedType.Bool)] bool fDrag, uint grfKeyState, IntPtr pdwEffect);

			[PreserveSig]
			uint GetContextMenu(ushort seltype, IntPtr lpole, IntPtr chrg, IntPtr hmenu);
		}

		/// <summary>
		/// The returned object serves as the rich edit control's OLE callback.
		/// </summary>
		protected override object CreateRichEditOleCallback()
		{
			return new RichEditOleCallback();
		}

		#region Synchronization
		/// <summary>
		/// Sets TextBox Component's text property with our RichTextBox text
		/// </summary>
		public void SynchComponentWithEditor()
		{
			if (textBoxDesigner == null)
				return;

			// Writes only when the text differs from the designer's current value, so an unchanged
			// edit does not set the property.
			if (ActualText != textBoxDesigner.GetValueExpressionAsString())
			{
				textBoxDesigner.SetShadowProperty("Value", ExpressionInfo.FromString(ActualText));
			}
		}

		/// <summary>
		/// Synchronize display text with actual text in the TextBox Component.
		/// </summary>
		public void SynchEditorWithComponent()
		{
			if (textBoxDesigner == null) return;
			textBoxDesigner.InitializeRenderingProperties();
			// While focused, the user's typed text takes priority over the component's value.
			if (Focused)
			{
				SetActualText();
			}
			else
			{
				ActualText = textBoxDesigner.GetValueExpressionAsString();
			}
			SetDisplayText();

			BackColor = textBoxDesigner.GetDesignerBackColor();

			// Sets base.Bounds with the designer's rendering bounds.
			base.Bounds = textBoxDesigner.GetRenderingBounds();

			Font = textBoxDesigner.Font;
			SelectionFont = Font;
			ForeColor = textBoxDesigner.ForeColor;

			SetFormatting(textBoxDesigner.Alignment, textBoxDesigner.Padding);
			// Values starting with "=" are kept left-to-right. Otherwise the evaluated Direction
			// style is compared without regard to case, so "RTL" also gives RightToLeft.Yes.
			if (IsValueExpression())
			{
				this.RightToLeft = RightToLeft.No;
			}
			else if (Evaluator.EvaluateAsString(textBoxDesigner.ReportItem.Style.Direction).ToLower(System.Globalization.CultureInfo.InvariantCulture) == "rtl")
			{
				RightToLeft = RightToLeft.Yes;
			}
			else
				RightToLeft = RightToLeft.No;

			// Native painting is kept only while focused.
			SetUserPaint(!Focused); //if we are focused - we should support editing
		}

		public void DeleteSelection()
		{
			// actually use EM_REPLACESEL to delete selected text.
			// Using method ReplaceSel leads to recalculation of last line height
			// and causes jerky "jump" at the end of dragging-resizing.
			NativeMethods.CHARRANGE charRange = new NativeMethods.CHARRANGE();
			NativeMethods.SendMessage(new HandleRef(this, this.Handle), EM_EXGETSEL, 0, ref charRange);
			// With an empty selection (a caret), the range is widened by one character, so the
			// character after the caret is deleted; a caret at 5 becomes the range 5..6.
			if (charRange.cpMin == charRange.cpMax)
			{
				// handle manually
				charRange.cpMax += 1;
				NativeMethods.SendMessage(new HandleRef(this, this.Handle), EM_EXSETSEL, 0, ref charRange);
			}
			// wParam 1 makes the replacement undoable.
			NativeMethods.SendMessage(new HandleRef(this, this.Handle), EM_REPLACESEL, 1, 0);
		}
		#endregion //Synchronization

		#region SetActualText, SetDisplayText

		/// <summary>
		/// Sets the shortened version of ActualText as the text shown in the edit box.
		/// </summary>
		private void SetDisplayText()
		{
			Text = DesignerHelper.ShortenDisplayText(ActualText);

			//formatting must be revised after the change of the text in richeditbox control.
			if (textBoxDesigner != null)
				SetFormatting(textBoxDesigner.Alignment, textBoxDesigner.Padding);
		}

		/// <summary>
		/// Sets expanded version of the shortened text to the ActualText property
		/// </summary>
		private void SetActualText()
		{
			// Inverse of SetDisplayText: the shown text is expanded back into the full expression.
			ActualText = DesignerHelper.ExpandShortenedText(Text);
		}

		#endregion //SetActualText, SetDisplayText

		#region Event handling and validation

		private void InvalidateSelectionFrame()
		{
			// Only the selection frame's bounds are repainted, not the whole surface.
			ControlBodyGlyph controlBodyGlyph = textBoxDesigner.ControlGlyph as ControlBodyGlyph;
			if (controlBodyGlyph != null)
				textBoxDesigner.BehaviorService.Invalidate(controlBodyGlyph.GetSelectionFrameBounds());
		}

		protected override void OnLostFocus(EventArgs e)
		{
			if (_isDisposed) return;

			// When the typed expression is invalid, the display text is left as typed rather than
			// shortened.
			SetActualText();
			ExpressionInfo info = ExpressionInfo.FromString(ActualText);
			if (Evaluator.IsValid(info))
				SetDisplayText();

			base.OnLostFocus(e);
		}

		protected override bool ProcessCmdKey(ref Message m, Keys keys)
		{
			// Gives OnKeyDown the first look at command keys; if it marks a key handled, base
			// processing is skipped.
			KeyEventArgs args = new KeyEventArgs(keys);
			OnKeyDown(args);
			return args.Handled || base.ProcessCmdKey(ref m, keys);
		}


		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Apps)
			{
				// The Apps key opens the menu at client point (0,0), the editor's top-left corner.
				ShowContextMenu(new Point());
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.F2 ||
			 (e.Modifiers == Keys.Alt && e.KeyCode == Keys.Enter))
			{
				textBoxDesigner.DeactivateEditor(ExitType.Save);
				e.Handled = true;
			}
			else if (e.KeyCode == Keys.Escape)
			{
				// Every edit made in the control is undone before cancelling.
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

		protected override void OnGotFocus(EventArgs e)
		{
			//make sure selection frame is opened
			if (textBoxDesigner.IsComponentSelected && textBoxDesigner.ControlGlyph.Behavior.CanMoveGlyph(textBoxDesigner.ControlGlyph) == false)
				InvalidateSelectionFrame();

			//reset selection on reportitem again after setting focus to editor - otherwise keyboard is not functional.
			if (textBoxDesigner.SelectionService != null)
				textBoxDesigner.SelectionService.SetSelectedComponents(new IComponent[] { textBoxDesigner.ReportItem }, SelectionTypes.Replace);

			base.OnGotFocus(e);
		}

		protected override void OnVScroll(EventArgs e)
		{
			// Invalidates the control before base.OnVScroll runs.
			Invalidate();
			base.OnVScroll(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				// Mouse coordinates are client-relative; ShowContextMenu converts them to screen
				// coordinates.
				ShowContextMenu(new Point(e.X, e.Y));
			}
			base.OnMouseUp(e);
		}

		/// <summary>
		/// Invokes showing the context menu.
		/// </summary>
		private void ShowContextMenu(Point p)
		{
			if (textBoxDesigner.ControlGlyph != null)
			{
				if (textBoxDesigner.ReportItem != null)
				{
					if (textBoxDesigner.ReportItem.Site != null)
					{
						CoreUIService uiService = textBoxDesigner.ReportItem.Site.GetService(typeof(CoreUIService)) as CoreUIService;
						if (uiService != null)
						{
							uiService.ShowContextMenu(textBoxDesigner.ReportItem, textBoxDesigner.ControlGlyph.UIContext, PointToScreen(p));
						}
					}
				}
			}
		}

		#endregion //Event handling

		/// <summary>
		/// Selects all text so that the paragraph format covers every paragraph, then restores the
		/// earlier selection. Alignment is applied exactly once: by its own message when it equals
		/// the default value, otherwise inside the combined message.
		/// </summary>
		private void SetFormatting(ComponentAlignment alignment, TextItemDesigner.ComponentPadding padding)
		{
			int selectionStart = SelectionStart;
			int selectionLength = SelectionLength;
			SelectAll();

			NativeMethods.PARAFORMAT2 paraFormat = new NativeMethods.PARAFORMAT2();
			bool alignmentSet = false;
			if (alignment == default(ComponentAlignment))
			{
				// cbSize is set so that the control can tell which structure version it is given.
				paraFormat.cbSize = Marshal.SizeOf(paraFormat);
				paraFormat.dwMask = PFM_ALIGNMENT;
				paraFormat.wAlignment = (short)alignment;
				NativeMethods.SendMessage(new HandleRef(this, this.Handle), EM_SETPARAFORMAT, 0, ref paraFormat);
				alignmentSet = true;
			}

			paraFormat.cbSize = Marshal.SizeOf(paraFormat);
			// Space before and space after are in the mask but are not assigned here, so they keep
			// their initial values.
			paraFormat.dwMask = (uint)(PFM_STARTINDENT | PFM_RIGHTINDENT | PFM_SPACEBEFORE | PFM_SPACEAFTER | (alignmentSet ? 0 : PFM_ALIGNMENT));
			paraFormat.wAlignment = (short)alignment;
			// Left and right padding become the start and right paragraph indents.
			paraFormat.dxStartIndent = (int)padding.Left;
			paraFormat.dxRightIndent = (int)padding.Right;
			NativeMethods.SendMessage(new HandleRef(this, this.Handle), EM_SETPARAFORMAT, 0, ref paraFormat);

			SelectionStart = selectionStart;
			SelectionLength = selectionLength;
		}

		private bool IsValueExpression()
		{
			// The value is trimmed first, so " =Fields!X" also counts as an expression.
			string value = textBoxDesigner.GetValueExpressionAsString().Trim();
			return value.Length > 0 && value.StartsWith("=");
		}

		private void DesignerSizeChangedHandler(object sender, EventArgs e)
		{
			if (textBoxDesigner == null)
				return;

			// Keeps the editor's bounds in step with the designer when it is resized.
			Bounds = textBoxDesigner.GetRenderingBounds();
		}

		protected override void Dispose(bool disposing)
		{
			// A second call returns at once, so the SizeChanged handler is removed only one time.
			if (_isDisposed)
				return;

			try
			{
				if (disposing)
				{
					if (textBoxDesigner != null)
					{
						textBoxDesigner.SizeChanged -= new EventHandler(this.DesignerSizeChangedHandler);
					}
				}

				// The flag is set before base.Dispose, so OnLostFocus returns early from then on.
				_isDisposed = true;
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		internal ExpressionEvaluator Evaluator
		{
			get
			{
				// Bound to the designer's ReportItem when first used.
				return expressionEvaluator ?? (expressionEvaluator = new ExpressionEvaluator(textBoxDesigner.ReportItem));
			}
		}
	}
}
