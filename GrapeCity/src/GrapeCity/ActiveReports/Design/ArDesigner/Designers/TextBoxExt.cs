/*
 * Wraps a borderless multiline SelectionTextBox used to edit a report control's text in place. It
 * forwards the box's selection, text and focus events as its own, and maps font, color, alignment
 * and direction between the box and the report types. Editing commands go through the box's own
 * methods, except Delete and the arrow keys, which are sent as raw key messages to its window
 * handle. A shared flag holds back LostFocus while alignment or text changes are being raised, so
 * work done by those handlers does not look like the user leaving the editor. Dispose detaches
 * every handler the constructor attached.
 */
using GrapeCity.ActiveReports.Document.Section;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	internal sealed class TextBoxExt : IDisposable
	{
		#region AlignmentChangedEventArgs

		internal class AlignmentChangedEventArgs : EventArgs
		{
			readonly TextAlignment _alignment;

			public AlignmentChangedEventArgs(TextAlignment a)
			{
				_alignment = a;
			}

			public TextAlignment Alignment => _alignment;
		}

		#endregion

		#region Événements

		public event EventHandler SelectionChanged;

		public event EventHandler FontChanged;

		public event EventHandler<AlignmentChangedEventArgs> AlignmentChanged;

		public event EventHandler LostFocus;

		public event EventHandler TextChanged;

		#endregion

		#region Propriétés

		private readonly ARControl _control;
		private readonly SelectionTextBox _editor;

		/// <summary>
		/// The box gets an empty ContextMenuStrip, so no menu of its own appears. Right-click and
		/// the Apps key go to ShowContextMenu instead, which uses the designer services.
		/// </summary>
		public TextBoxExt(ARControl a)
		{
			_control = a;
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

		private void OnSelectionChanged(object a, EventArgs b)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		internal SelectionTextBox Box => _editor;

		/// <summary>
		/// While true, the box's Leave is not forwarded as LostFocus. The TextAlignment setter and
		/// OnTextChanged set it for the length of their event, and callers can also set it through
		/// SuppressLostFocus.
		/// </summary>
		bool _suppressLostFocus;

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
			// Each coordinate is rounded to the nearest integer, so an X of 10.6 becomes 11.
			set => _editor.Bounds = Rectangle.Round(value);
		}

		public bool WordWrap
		{
			get => _editor.WordWrap;
			set => _editor.WordWrap = value;
		}

		public Document.Drawing.Font Font
		{
			get => GrapeCity.ActiveReports.Design.Win.Internal.GdiConversionExtensions.ToSection(_editor.Font);
			set => _editor.Font = GrapeCity.ActiveReports.Design.Win.Internal.GdiConversionExtensions.ToGdi(value);
		}

		public Color ForeColor
		{
			get => _editor.ForeColor;
			set => _editor.ForeColor = value;
		}

		public Color BackColor
		{
			get => _editor.BackColor;
			// Any color whose alpha is below 255, including Transparent, is replaced by white. The
			// getter then returns white, not the value that was set.
			set => _editor.BackColor = value.A != 0xff ? Color.White : value;
		}

		public bool RightToLeft
		{
			get => _editor.RightToLeft == System.Windows.Forms.RightToLeft.Yes;
			set => _editor.RightToLeft = value ? System.Windows.Forms.RightToLeft.Yes : System.Windows.Forms.RightToLeft.No;
		}

		/// <summary>
		/// The box has no justify alignment, so Justify is kept in this flag and shown as Left. The
		/// getter checks the flag before reading the box's alignment.
		/// </summary>
		bool _textAlignmentEqualsToJustify;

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
				}
				// Left falls through to here, as does any alignment the switch does not match.
				return TextAlignment.Left;
			}
			set
			{
				// LostFocus stays suppressed for the whole assignment, including while
				// AlignmentChanged handlers run. The flag is cleared only after they return.
				this._suppressLostFocus = true;
				this._textAlignmentEqualsToJustify = false;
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
				this._suppressLostFocus = false;
			}
		}

		#endregion

		#region Méthodes

		public void Dispose()
		{
			_editor.MouseUp -= OnMouseUp;
			_editor.Leave -= OnLostFocus;
			_editor.TextChanged -= OnTextChanged;
			_editor.KeyDown -= OnKeyDown;
			_editor.SelectionChanged -= OnSelectionChanged;
			// The box is disposed only if its window handle was created.
			if (_editor.IsHandleCreated)
				_editor.Dispose();
		}

		/// <summary>
		/// Resolves a service through the ARControl's site. It returns default, which is null for
		/// interfaces, when the control or its site is missing.
		/// </summary>
		T GetService<T>()
		{
			if (_control != null && ((System.ComponentModel.IComponent)_control).Site != null)
				return (T) ((System.ComponentModel.IComponent)_control).Site.GetService(typeof(T));
			return default(T);
		}

		public void ToggleFontStyle(Document.Drawing.FontStyle a)
		{
			// If any bit of a is already in the style, all of a's bits are cleared; otherwise they
			// are added. For example, toggling Bold on Bold|Italic gives Italic, and toggling Bold
			// on Italic gives Bold|Italic.
			Document.Drawing.FontStyle s = Font.Style;
			if ((s & a) > 0)
				s &= ~a;
			else
				s |= a;

			Font = new Document.Drawing.Font(Font, s);
			OnFontChanged();
		}

		public void SelectAll()
		{
			_editor.SelectAll();
			// SelectionChanged is raised here directly after selecting all.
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

		public void Cut()
		{
			_editor.Cut();
		}

		public void Copy()
		{
			_editor.Copy();
		}

		public void Paste()
		{
			_editor.Paste();
		}

		public void Delete()
		{
			// Sends only a WM_KEYDOWN for the Delete key, with no matching key-up. Reading Handle
			// creates the window handle if it does not exist yet.
			const uint WM_KEYDOWN = 0x0100;
			var del = new HandleRef(_editor, _editor.Handle);
			DDRichTextBoxExtension.SendMessage2(del, (int)WM_KEYDOWN, (int)Keys.Delete, 0);
		}

		internal void KeyPressUp()
		{
			// Each arrow method sends a key-down then a key-up for its key to the box's handle,
			// the same pattern used by the other three.
			const uint WM_KEYDOWN = 0x0100, WM_KEYUP = 0x0101;
			var del = new HandleRef(_editor, _editor.Handle);
			DDRichTextBoxExtension.SendMessage2(del, (int)WM_KEYDOWN, (int)Keys.Up, 0);
			DDRichTextBoxExtension.SendMessage2(del, (int)WM_KEYUP, (int)Keys.Up, 0);
		}

		internal void KeyPressDown()
		{
			const uint WM_KEYDOWN = 0x0100, WM_KEYUP = 0x0101;
			var del = new HandleRef(_editor, _editor.Handle);
			DDRichTextBoxExtension.SendMessage2(del, (int)WM_KEYDOWN, (int)Keys.Down, 0);
			DDRichTextBoxExtension.SendMessage2(del, (int)WM_KEYUP, (int)Keys.Down, 0);
		}

		internal void KeyPressLeft()
		{
			const uint WM_KEYDOWN = 0x0100, WM_KEYUP = 0x0101;
			var del = new HandleRef(_editor, _editor.Handle);
			DDRichTextBoxExtension.SendMessage2(del, (int)WM_KEYDOWN, (int)Keys.Left, 0);
			DDRichTextBoxExtension.SendMessage2(del, (int)WM_KEYUP, (int)Keys.Left, 0);
		}

		internal void KeyPressRight()
		{
			const uint WM_KEYDOWN = 0x0100, WM_KEYUP = 0x0101;
			var del = new HandleRef(_editor, _editor.Handle);
			DDRichTextBoxExtension.SendMessage2(del, (int)WM_KEYDOWN, (int)Keys.Right, 0);
			DDRichTextBoxExtension.SendMessage2(del, (int)WM_KEYUP, (int)Keys.Right, 0);
		}

		/// <summary>
		/// True only when at least one character is selected; a bare caret gives false.
		/// </summary>
		internal bool HasSelection => _editor.SelectionLength > 0;

		private void OnFontChanged()
		{
			FontChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnAlignmentChanged(TextAlignment a)
		{
			AlignmentChanged?.Invoke(this, new AlignmentChangedEventArgs(a));
		}

		private void OnLostFocus(object a, EventArgs b)
		{
			if (_suppressLostFocus) return;	
			LostFocus?.Invoke(this, b);
		}

		private void OnMouseUp(object a, MouseEventArgs b)
		{
			if (b.Button == MouseButtons.Right)
				ShowContextMenu(new Point(b.X, b.Y));
		}

		/// <summary>
		/// The designer service is called first and can set cancelShow to stop the menu. The menu
		/// is shown only if the menu command service exists and nothing cancelled it. The point
		/// arrives in client coordinates and is converted to screen coordinates.
		/// </summary>
		private void ShowContextMenu(Point a)
		{
			bool cancelShow = false;
			var srv = GetService<IARDesignerService>();
			srv?.OnContextMenuOpen(_control, ContextMenuTypes.RichText, ref cancelShow);

			var svc = GetService<System.ComponentModel.Design.IMenuCommandService>();
			if (svc != null && !cancelShow)
			{
				a = _editor.PointToScreen(a);
				svc.ShowContextMenu(ReportDesigner.ARMenuCommands.SelectedScriptEditorMenu, a.X, a.Y);
			}
		}

		private void OnKeyDown(object a, KeyEventArgs b)
		{
			if (b.KeyCode == Keys.Apps)
				ShowContextMenu(new Point());
		}

		private void OnTextChanged(object a, EventArgs b)
		{
			// As in the TextAlignment setter, LostFocus is not forwarded while TextChanged
			// handlers run.
			_suppressLostFocus = true;
			TextChanged?.Invoke(this, b);
			_suppressLostFocus = false;
		}

		#endregion
	}
}
