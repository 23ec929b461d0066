/*
 * Wraps a borderless multiline SelectionTextBox so the designer can drive in-place text editing
 * through a RichTextBox-like set of properties, commands and events. The constructor routes the
 * editor's mouse-up, leave, text, key-down and selection events to private handlers, which
 * re-raise them with this wrapper as sender. A right-click or the Apps key opens the designer's
 * context menu through services found on the owning control's site. The _suppressLostFocus flag is
 * shared by the alignment setter, the text-changed handler and callers of SuppressLostFocus; while
 * it is true, the editor losing focus raises no LostFocus. Dispose detaches every handler the
 * constructor attached.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;

using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// This is a wrapper for SelectionTextBox, Simulate same interface to RichBox
	/// </summary>
	internal sealed class TextBoxExt : IDisposable
	{
		public event EventHandler SelectionChanged;
		public event EventHandler FontChanged;
		public event EventHandler<AlignmentChangedEventArgs> AlignmentChanged;
		public event EventHandler LostFocus;
		public event EventHandler TextChanged;

		/// <summary>
		/// Owning report control; its Site is the only source of services for GetService.
		/// </summary>
		private readonly ARControl _control;
		private readonly SelectionTextBox _editor;
		/// <summary>
		/// True while focus-loss notifications must be swallowed, checked by OnLostFocus.
		/// </summary>
		private bool _suppressLostFocus;

		internal class AlignmentChangedEventArgs : EventArgs
		{
			private readonly TextAlignment _alignment;
			public AlignmentChangedEventArgs(TextAlignment a)
			{
				_alignment = a;
			}

			public TextAlignment Alignment => _alignment;
		}

		public TextBoxExt(ARControl a)
		{
			_control = a;
			// The empty ContextMenuStrip takes the place of the box's built-in menu; right-click
			// is handled by OnMouseUp instead.
			_editor = new SelectionTextBox
			{
				BorderStyle = BorderStyle.None,
				Multiline = true,
				ContextMenuStrip = new ContextMenuStrip()
			};
			_editor.MouseUp += OnMouseUp;
			_editor.Leave += OnLostFocus;
			_editor.TextChanged += OnTextChanged;
			_editor.KeyDown += OnKeyDown;
			_editor.SelectionChanged += OnSelectionChanged;
		}

		/// <summary>
		/// Re-raises the editor's selection change with the wrapper as sender and empty args.
		/// </summary>
		private void OnSelectionChanged(object a, EventArgs b)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		internal SelectionTextBox Box => _editor;

		public bool SuppressLostFocus
		{
			get => _suppressLostFocus;
			set => _suppressLostFocus = value;
		}

		public string Text
		{
			get => _editor.Text;
			set => _editor.Text = value;
		}

		public RectangleF Bounds
		{
			get => _editor.Bounds;
			// Rectangle.Round rounds each coordinate and size, so X = 10.6 becomes 11 and Width =
			// 20.4 becomes 20.
			set => _editor.Bounds = Rectangle.Round(value);
		}

		public bool WordWrap
		{
			get => _editor.WordWrap;
			set => _editor.WordWrap = value;
		}

		public Font Font
		{
			get => _editor.Font.ToSection();
			set => _editor.Font = value.ToGdi();
		}

		public System.Drawing.Color ForeColor
		{
			get => _editor.ForeColor;
			set => _editor.ForeColor = value;
		}

		public System.Drawing.Color BackColor
		{
			get => _editor.BackColor;
			// Any colour that is not fully opaque becomes white, so an alpha of 128 shows a white
			// background, and the getter then returns White rather than the value set.
			set => _editor.BackColor = value.A != 255 ? System.Drawing.Color.White : value;
		}

		public bool RightToLeft
		{
			get => _editor.RightToLeft == System.Windows.Forms.RightToLeft.Yes;
			set => _editor.RightToLeft = value ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No;
		}

		/// <summary>
		/// HorizontalAlignment has no justify value, so Justify is kept here while the editor
		/// itself shows left alignment.
		/// </summary>
		private bool _textAlignmentEqualsToJustify;

		public TextAlignment TextAlignment
		{
			get
			{
				if (_textAlignmentEqualsToJustify)
					return TextAlignment.Justify;

				switch (_editor.TextAlign)
				{
					case HorizontalAlignment.Right:
						return TextAlignment.Right;

					case HorizontalAlignment.Center:
						return TextAlignment.Center;

					default:
						return TextAlignment.Left;
				}
			}
			// Focus loss is suppressed while the alignment changes and AlignmentChanged runs, so a
			// handler that moves focus does not also raise LostFocus.
			set
			{
				_suppressLostFocus = true;

				// Cleared first so that choosing any non-Justify value drops an earlier Justify.
				_textAlignmentEqualsToJustify = false;
				switch (value)
				{
					case TextAlignment.Justify:
						_textAlignmentEqualsToJustify = true;
						_editor.TextAlign = HorizontalAlignment.Left;
						break;

					case TextAlignment.Center:
						_editor.TextAlign = HorizontalAlignment.Center;
						break;

					case TextAlignment.Right:
						_editor.TextAlign = HorizontalAlignment.Right;
						break;

					default:
						_editor.TextAlign = HorizontalAlignment.Left;
						break;
				}

				OnAlignmentChanged(value);
				_suppressLostFocus = false;
			}
		}

		/// <summary>
		/// Detaches the same handlers the constructor attached; the editor is disposed only once
		/// its window handle has been created.
		/// </summary>
		public void Dispose()
		{
			_editor.MouseUp -= OnMouseUp;
			_editor.Leave -= OnLostFocus;
			_editor.TextChanged -= OnTextChanged;
			_editor.KeyDown -= OnKeyDown;
			_editor.SelectionChanged -= OnSelectionChanged;

			if (_editor.IsHandleCreated)
				_editor.Dispose();
		}

		/// <summary>
		/// Returns default(T), which is null for the service interfaces used here, when the control
		/// or its Site is null, so callers must allow for a missing service.
		/// </summary>
		private T GetService<T>()
		{
			System.ComponentModel.IComponent component = _control;
			return (component != null && component.Site != null) ? (T)component.Site.GetService(typeof(T)) : default(T);
		}

		/// <summary>
		/// Flips one style flag and keeps the others. For example, with Bold|Italic and a = Bold
		/// the result is Italic; with Italic and a = Bold it is Bold|Italic.
		/// </summary>
		public void ToggleFontStyle(FontStyle a)
		{
			var style = Font.Style;
			if ((style & a) > 0)
				style &= ~a;
			else
				style |= a;

			// The Font setter converts the section font back to GDI, and FontChanged follows only
			// after the editor holds the new font.
			Font = new Font(Font, style);
			OnFontChanged();
		}

		/// <summary>
		/// The event is raised here directly, in addition to any event the editor raises itself.
		/// </summary>
		public void SelectAll()
		{
			_editor.SelectAll();
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		public void Undo()
		{
			if (_editor.CanUndo)
				_editor.Undo();
		}

		public void Redo()
		{
		}

		public void Cut() => _editor.Cut();

		public void Copy() => _editor.Copy();

		public void Paste() => _editor.Paste();

		/// <summary>
		/// Sends a single key-down message to the native box, so the deletion runs through the
		/// control's own key handling.
		/// </summary>
		public void Delete() => DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0100, 46, 0);

		/// <summary>
		/// Each arrow helper sends a key-down and then a key-up to the native handle, which moves
		/// the caret as a real key press would.
		/// </summary>
		internal void KeyPressUp()
		{
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0100, 38, 0); //WM_KEYDOWN 
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0101, 38, 0); //WM_KEYUP 
		}

		internal void KeyPressDown()
		{
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0100, 40, 0); //WM_KEYDOWN 
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0101, 40, 0); //WM_KEYUP 
		}

		internal void KeyPressLeft()
		{
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0100, 37, 0); //WM_KEYDOWN 
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0101, 37, 0); //WM_KEYUP 
		}

		internal void KeyPressRight()
		{
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0100, 39, 0); //WM_KEYDOWN 
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0101, 39, 0); //WM_KEYUP 
		}

		/// <summary>
		/// True only when at least one character is selected; a bare caret counts as no selection.
		/// </summary>
		internal bool HasSelection => _editor.SelectionLength > 0;

		private void OnFontChanged()
		{
			if (FontChanged != null)
				FontChanged(this, EventArgs.Empty);
		}

		private void OnAlignmentChanged(TextAlignment a)
		{
			if (AlignmentChanged != null)
				AlignmentChanged(this, new AlignmentChangedEventArgs(a));
		}

		private void OnLostFocus(object a, EventArgs b)
		{
			if (_suppressLostFocus)
				return;
			if (LostFocus != null)
				LostFocus(this, b);
		}

		/// <summary>
		/// Only the right button opens the menu; the point is in editor client coordinates.
		/// </summary>
		private void OnMouseUp(object a, MouseEventArgs b)
		{
			if (b.Button == MouseButtons.Right)
				ShowContextMenu(new Point(b.X, b.Y));
		}

		private void ShowContextMenu(Point a)
		{
			var cancel = false;
			// The designer service may set cancel through the ref argument to stop the menu; if
			// the service is missing, cancel stays false.
			GetService<IARDesignerService>()?.OnContextMenuOpen(_control, ContextMenuTypes.RichText, ref cancel);

			IMenuCommandService menuService = GetService<IMenuCommandService>();
			if (menuService != null && !cancel)
			{
				// The menu service expects screen coordinates, so the client point is converted
				// first.
				a = _editor.PointToScreen(a);
				menuService.ShowContextMenu(ARMenuCommands.SelectedScriptEditorMenu, a.X, a.Y);
			}
		}

		private void OnKeyDown(object a, KeyEventArgs b)
		{
			// The keyboard menu key opens the menu at the editor's top-left corner, since new
			// Point() is (0,0).
			if (b.KeyCode == Keys.Apps)
				ShowContextMenu(new Point());
		}

		private void OnTextChanged(object a, EventArgs b)
		{
			// While TextChanged handlers run, a focus change they cause does not raise LostFocus.
			_suppressLostFocus = true;
			if (TextChanged != null)
				TextChanged(this, b);
			_suppressLostFocus = false;
		}
	}
}
