/*
 * Hosts an in-place text editor over a report's rich text box at design time, so the user can type
 * and format its RTF or HTML directly on the design surface. SetTarget records the report control,
 * the host surface and the control's bounds. Activate then builds an HTML editor or a rich text
 * editor, copies the control's content and appearance into it, places it on the surface and hooks
 * its events. Formatting, clipboard, undo and caret commands all act on that live editor, and its
 * selection and text changes are re-raised as this object's SelectionChanged and RTFTextChanged
 * events. Deactivate writes the edited text back to the Html or RTF property and removes the
 * editor, while DeactivateImmediate removes it without writing anything back.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.SectionReportModel;
using TypeDescriptor=System.ComponentModel.TypeDescriptor;
using GrapeCity.ActiveReports.Design.Win.Internal;
using FontConverter3 = GrapeCity.ActiveReports.Design.Win.Internal.GdiConversionExtensions;
using RichTextEditBase = GrapeCity.ActiveReports.Design.Win.Internal.UnicodeRichTextBox;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class RichTextDesignTime : IRichEditDesignTarget
	{
		/// <summary>
		/// Window message that GetFontState sends to read the character format of the current
		/// selection.
		/// </summary>
		const int EM_GETCHARFORMAT = 1082;

		/// <summary>
		/// Copied to the editor's ZoomFactor on the next Activate; SetZoom only stores it, so an
		/// editor already shown keeps its zoom.
		/// </summary>
		float _zoomVal = 1f;
		private IARDesignerService _endUserDesignerService;

		internal IARDesignerService EUDService
		{
			get
			{
				// Looked up lazily from the control's site and cached once found; it returns null
				// while nothing has been found, and a found service stays cached after the control
				// is cleared.
				if (_endUserDesignerService == null && ((System.ComponentModel.IComponent)_arControl)?.Site != null)
					_endUserDesignerService = ((System.ComponentModel.IComponent)_arControl).Site.GetService(typeof(IARDesignerService)) as IARDesignerService;
				return _endUserDesignerService;
			}
		}

		/// <summary>
		/// Must be called before Activate, which dereferences the stored control and surface
		/// without null checks; rect is where the editor is placed and the area repainted when it
		/// opens and closes.
		/// </summary>
		public void SetTarget(GrapeCity.ActiveReports.SectionReportModel.RichTextBox arControl, System.Windows.Forms.Control control, Rectangle rect)
		{
			_arControl = arControl;
			_surface = control;
			_controlRect = rect;
		}

		internal ARControl Control => _arControl;

		GrapeCity.ActiveReports.SectionReportModel.RichTextBox _arControl;
		System.Windows.Forms.Control _surface;
		/// <summary>
		/// Null until Activate and again after CloseDesignSurface; the members that check it do
		/// nothing in between.
		/// </summary>
		System.Windows.Forms.RichTextBox _editor;
		/// <summary>
		/// Decides whether Deactivate writes the editor's Text to Html or its Rtf to RTF; LoadFile
		/// can change it while editing.
		/// </summary>
		RichTextType _type;
		Rectangle _controlRect;
		bool _isActive;

		public bool IsActive => _isActive;

		public void SetZoom(float val) => _zoomVal = val;

		/// <summary>
		/// Acts only while a control is set, converting the control's font to a GDI font for the
		/// current selection.
		/// </summary>
		void RTFFontPropChanged(object sender, EventArgs e)
		{
			// When the RTF content has no existing formatting, I know that the font is something other
			// than the default property suddenly, so I'll sync up the initial font just in case.
			if (_arControl != null)
				_editor.SelectionFont = FontConverter3.ToGdi(_arControl.Font);
		}

		public void Activate(RichTextType type)
		{
			// Reactivating an open editor: CloseDesignSurface nulls the control and surface, so
			// they are saved and put back for the new editor. It does not clear the bounds, which
			// are reused as they are.
			if (_isActive)
			{
				var arControl = _arControl;
				var surface = _surface;
				Deactivate();
				_arControl = arControl;
				_surface = surface;
			}

			if (type == RichTextType.Html)
			{
				// HTML is edited as plain text in the menu font, with highlighting applied later.
				_editor = new HtmlEditorControl();
				_editor.Font = SystemFonts.MenuFont;
				_editor.Text = _arControl.Html;

				// Initial highlighting after re-render, should not be synchronous
				_surface.BeginInvoke(new MethodInvoker(() =>
				{
					// It's not enough to update at the first chance, need to wait until everything renders
					// before it's possible to tweak the font selection
					Application.DoEvents();
					_surface.BeginInvoke(new MethodInvoker(() => ((HtmlEditorControl)_editor).Highlight()));
				}));
			}
			else
			{
				// Every type other than Html gets the rich text editor.
				_editor = new RichTextEditBase();
				_editor.Rtf = _arControl.RTF;
			}
			_type = type;

			// Let's figure out the control's geometry so our offset will be correct.
			// Setting border, font & etc, must be done before initialize
			((IRichEditDesignTarget)this).BackColor = _arControl.BackColor;
			_editor.SelectionColor = _arControl.ForeColor;

			Rectangle rect = _controlRect;
			_editor.Multiline = _arControl.Multiline;
			_editor.MaxLength = _arControl.MaxLength;
			_editor.Location = rect.Location;
			_editor.HideSelection = false;
			_editor.Size = rect.Size;
			_surface.Controls.Add(_editor);
			_editor.BorderStyle = BorderStyle.None;
			// Scales by GridSettings2.dpiX and truncates; e.g. 96 times 0.25 gives 24.
			_editor.BulletIndent = (int)(GridSettings2.dpiX * _arControl.BulletIndent);
			// Content is assigned again once the editor is on the surface and its border and
			// indent are set.
			if (type == RichTextType.Html)
			{
				_editor.Font = SystemFonts.MenuFont;
				_editor.Text = _arControl.Html;
			}
			else
			{
				_editor.Rtf = _arControl.RTF;
			}
			// CloseDesignSurface removes these same five handlers; any handler added here must be
			// removed there too, or a closed editor keeps calling into this object.
			_editor.MouseUp += OnRTFMouseUp;
			_editor.SelectionChanged += OnRTFSelectionChanged;
			_editor.TextChanged += OnRTFTextChanged;
			_editor.Protected += OnRTFProtected;
			_editor.KeyDown += OnRTFKeyDown;
			// We use mouse capture to allow to drag outside of
			// the editbox; but it makes it hard to scroll to the
			// selection, so when we deactivate, we need to try
			// to invalidate a lot of the surrounding area.
			Rectangle invalidRect = rect;
			// E.g. a 100 by 20 box at (10,10) invalidates 132 by 52 starting at (-6,-6).
			invalidRect.Inflate(16, 16);
			_surface.Invalidate(invalidRect);

            _editor.ZoomFactor =_zoomVal;
            _editor.Show();
			_editor.Focus();
			// Set before OnSelectionChanged so listeners see the target as active.
			_isActive = true;
			OnSelectionChanged();

			// Since nobody get extender properties til now we need to set DesignTarget here.
			_arControl.DesignTarget = this;
		}

		/// <summary>
		/// Tests the editor object rather than the _isActive flag; the two differ while Activate or
		/// CloseDesignSurface is part way through.
		/// </summary>
		internal bool IsActivated()
		{
			return _editor != null;
		}

		public System.Windows.Forms.RichTextBox EditBox => _editor;

        /// <summary>
        /// Applies the control's ForeColor to the current selection only, not to text outside it.
        /// </summary>
        public void SyncRTFForeColor()
		{
			_editor.SelectionColor = _arControl.ForeColor;
		}

		private void OnRTFMouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				ShowContextMenu(new Point(e.X, e.Y));
			}
		}

		private void ShowContextMenu(Point location)
		{
			// Without a site there is no menu service to show a menu from.
			if (_arControl == null || ((System.ComponentModel.IComponent)_arControl).Site == null)
				return;
			var handled = false;
			// The designer service is asked first; setting handled to true suppresses the built-in
			// rich text menu.
			EUDService?.OnContextMenuOpen(_arControl, ContextMenuTypes.RichText, ref handled);

			System.ComponentModel.Design.IMenuCommandService mcs = ((System.ComponentModel.IComponent)_arControl).Site.GetService(typeof(System.ComponentModel.Design.IMenuCommandService)) as System.ComponentModel.Design.IMenuCommandService;
			if (mcs == null || handled)
				return;

			// Converts from editor to screen coordinates; the Apps key passes Point.Empty, so that
			// menu opens at the editor's top-left corner.
			location = _editor.PointToScreen(location);
			mcs.ShowContextMenu(GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner.ARMenuCommands.SelectedRtfMenu, location.X, location.Y);
		}

		private void OnRTFKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Apps)
			{
				ShowContextMenu(Point.Empty);
			}
		}

		private delegate void UpdateCommand<StateType>(System.ComponentModel.Design.CommandID cc, StateType state);

		public event EventHandler SelectionChanged;
		public event EventHandler RTFTextChanged;

		/// <summary>
		/// Clears protection whenever the editor reports an attempt to change protected text, so
		/// protected runs do not block editing here.
		/// </summary>
		void OnRTFProtected(object sender, EventArgs e)
		{
			_editor.SelectionProtected = false;
		}

		void OnRTFTextChanged(object sender, EventArgs e)
		{
			if (RTFTextChanged != null)
				RTFTextChanged(this, EventArgs.Empty);
		}

		void OnRTFSelectionChanged(object sender, EventArgs e)
		{
			// Protection is also cleared on every selection change. The length is cached because
			// CanEditCopy and the SelectionLength getter read this copy, not the editor.
			_editor.SelectionProtected = false;
			_selectionLength = _editor.SelectionLength;
			// Notify designers that the selection changed
			OnSelectionChanged();
		}

		private void OnSelectionChanged()
		{
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// This deactivates the edit-control.
		/// </summary>
		public void Deactivate()
		{
			RemoveFontChangedHandler();
			// The font handler is removed even when inactive; the remaining steps need an open
			// editor.
			if (!_isActive)
				return;

			if (_type == RichTextType.Html)
			{
				string html = _editor.Text;
				_arControl.DesignTarget = null; // Just to avoid extra height adjustments.
				BehaviorsImpl.SetProperty(_arControl, "Html", html);
				CloseDesignSurface();
			}
			else
			{
				string rtf = _editor.Rtf;
				if (rtf != null)
				{
					// NUL characters in the RTF are replaced by spaces before the text is written
					// to the property.
					rtf = rtf.Replace((char)0, ' ');
				}
				_arControl.DesignTarget = null; // Just to avoid extra height adjustments.
				BehaviorsImpl.SetProperty(_arControl, "RTF", rtf);
				CloseDesignSurface();
			}
		}

		/// <summary>
		/// Closes the editor without writing its content back to the control.
		/// </summary>
		public void DeactivateImmediate()
		{
			RemoveFontChangedHandler();

			if (!_isActive)
				return;

			CloseDesignSurface();
		}

		private void RemoveFontChangedHandler()
		{
			if (_arControl != null)
			{
				// _isActive reads false only while the handler is removed and is then restored, so
				// this leaves the activation state as it was.
				bool oldState = _isActive;
				_isActive = false;
				TypeDescriptor.GetProperties(_arControl)["Font"].RemoveValueChanged(_arControl, RTFFontPropChanged);
				_isActive = oldState;
			}
		}

		private void CloseDesignSurface()
		{
			// Makes a second close, e.g. Deactivate after DeactivateImmediate, do nothing.
			if (!_isActive)
				return;
			_arControl.DesignTarget = null;
			// Notify designers that selection is over
			OnSelectionChanged();
			// Cleared after the SelectionChanged notification above, so listeners still read
			// IsActive as true.
			_isActive = false;
			_editor.MouseUp -= OnRTFMouseUp;
			_editor.SelectionChanged -= OnRTFSelectionChanged;
			_editor.TextChanged -= OnRTFTextChanged;
			_editor.Protected -= OnRTFProtected;
			_editor.KeyDown -= OnRTFKeyDown;
			_surface.Controls.Remove(_editor);
			// We use mouse capture to allow to drag outside of
			// the editbox; but it makes it hard to scroll to the
			// selection, so when we deactivate, we need to try
			// to invalidate a lot of the surrounding area.
			Rectangle invalidRect = _controlRect;
			invalidRect.Inflate(16, 16);
			_surface.Invalidate(invalidRect);
			// Drops the editor, surface and control references; SetTarget must be called again
			// before the next Activate.
			_editor = null;
			_surface = null;
			_arControl = null;
		}

		public void InsertField(string fieldname)
		{
			if (!_isActive || _editor == null)
				return;

			// Null, empty or whitespace-only names insert nothing.
			if (string.IsNullOrEmpty(fieldname) || fieldname.Trim().Length == 0)
				return;

			int cursorpos = _editor.SelectionStart;

			// Replaces the current selection with the name wrapped as [!name]; e.g. Name at
			// position 5 inserts [!Name] and then selects 4 characters from position 5.
			_editor.SelectedText = "[!" + fieldname + "]";
			_editor.SelectionStart = cursorpos;
			_editor.SelectionLength = fieldname.Length;
		}

		public string GetSelFontSize()
		{
			float selFontSize = _editor.GetSelFontSize();

			// -1 from the editor means there is no single size, which is reported as null.
			if (selFontSize == -1f)
				return null;

			// E.g. 240 from the editor becomes "12".
			selFontSize /= 20f;

			return selFontSize.ToString();
		}

		public void SetSelFontSize(string fontSize)
		{
			if (_editor == null)
				return;

			// Convert.ToSingle parses with the current culture and throws on text that is not a
			// number.
			_editor.SetSelFontSize(Convert.ToSingle(fontSize));
		}

		public string GetSelFontName() => _editor.GetSelFontName();

		public void SetSelFontName(string fontName) => _editor.SetSelFontName(fontName);

		public void ToggleSelBold()
		{
			_editor.ToggleSelectionBold();
			// SelectionChanged is raised here by hand after the toggle so listeners re-read the
			// bold, italic and underline state.
			OnSelectionChanged();
		}

		public void ToggleSelItalic()
		{
			_editor.ToggleSelectionItalic();
			OnSelectionChanged();
		}

		public void ToggleSelUnderline()
		{
			_editor.ToggleSelectionUnderline();
			OnSelectionChanged();
		}

		/// <summary>Indicates whether bullet displaying is on</summary>
		public bool ParagraphBullet => _editor.SelectionBullet;

		/// <summary>Toggles bullet displaying on/off</summary>
		public void ToggleBullet()
		{
			_editor.SelectionBullet = !_editor.SelectionBullet;
		}

		/// <summary>Increases left indentation</summary>
		public void Indent()
		{
			// Works in the editor's SelectionIndent units, 16 per step, with no upper limit
			// applied.
			const int increment = 16;

			int paraIndent = _editor.SelectionIndent;
			paraIndent += increment;
			_editor.SelectionIndent = paraIndent;
		}

		/// <summary>Decreases left indentation</summary>
		public void Outdent()
		{
			const int decrement = 16;

			int paraIndent = _editor.SelectionIndent;
			paraIndent -= decrement;
			// Clamped at zero; e.g. 10 minus 16 gives -6, which becomes 0.
			if (paraIndent < 0)
				paraIndent = 0;
			_editor.SelectionIndent = paraIndent;
		}

		private bool GetFontState(int flag, int effect)
		{
			if (_editor == null)
				return false;
			// A default char size of 1 means an ANSI system, so the narrower CharFormat struct is
			// sent; otherwise CharFormat2 is used.
			if (System.Runtime.InteropServices.Marshal.SystemDefaultCharSize == 1)
			{
				NativeMethods3.CharFormat charFmt = new NativeMethods3.CharFormat();
				charFmt.dwMask = flag;
				// Query bold info
				NativeMethods3.SendMessage(new System.Runtime.InteropServices.HandleRef(null, _editor.Handle), EM_GETCHARFORMAT,
					(int)SelectionResult.SCF_SELECTION, charFmt);
				// After the call the mask bit stays set only when the attribute is the same across
				// the whole selection; only then is the effect bit read.
				if ((charFmt.dwMask & flag) != 0)
					return (charFmt.dwEffects & effect) != 0; // Bold is on
			}
			else
			{
				NativeMethods3.CharFormat2 charFmt = new NativeMethods3.CharFormat2();
				charFmt.dwMask = flag;

				// Query bold info
				NativeMethods3.SendMessage(new System.Runtime.InteropServices.HandleRef(null, _editor.Handle), EM_GETCHARFORMAT,
					(int)SelectionResult.SCF_SELECTION, charFmt);
				if ((charFmt.dwMask & flag) != 0)
					return (charFmt.dwEffects & effect) != 0; // Bold is on
			}

			// Bold isn't consistent over the selection.
			return false;
		}

		public bool IsHtml => _type == RichTextType.Html;

		/// <summary>
		/// Each of these three reads is false when the selection mixes on and off.
		/// </summary>
		public bool FontBold => GetFontState((int)CharFormatMasks.CFM_BOLD, (int)FormatEffects.CFE_BOLD);

		public bool FontItalic => GetFontState((int)CharFormatMasks.CFM_ITALIC, (int)FormatEffects.CFE_ITALIC);

		public bool FontUnderline => GetFontState((int)CharFormatMasks.CFM_UNDERLINE, (int)FormatEffects.CFE_UNDERLINE);

		public int GetSelAlignment()
		{
			// Returns 0 for Left, 1 for Right, 2 for Center and -1 for anything else.
			switch (_editor.SelectionAlignment)
			{
				case HorizontalAlignment.Left:   return 0;
				case HorizontalAlignment.Center: return 2;
				case HorizontalAlignment.Right:  return 1;
				default:    // Can't really happen, but shouldn't break us either
					return -1;
			}
		}

		public void SetSelAlignment(GrapeCity.ActiveReports.Document.Section.TextAlignment value)
		{
			switch (value)
			{
				case GrapeCity.ActiveReports.Document.Section.TextAlignment.Left:
					_editor.SelectionAlignment = HorizontalAlignment.Left;
					break;
				case GrapeCity.ActiveReports.Document.Section.TextAlignment.Center:
					_editor.SelectionAlignment = HorizontalAlignment.Center;
					break;
				case GrapeCity.ActiveReports.Document.Section.TextAlignment.Right:
					_editor.SelectionAlignment = HorizontalAlignment.Right;
					break;
				case GrapeCity.ActiveReports.Document.Section.TextAlignment.Justify:
					// HorizontalAlignment has no justify member, so this case goes through the
					// editor's SetAlignment instead.
					_editor.SetAlignment(4);
					break;
				// Any other value leaves the paragraph alignment unchanged.
				default:
					break;
			}
		}

		// The internals of Clipboard.ContainsFormat are retarded, so I've got
		// to find something else way too snazzy here.
		public bool CanEditPaste()
		{
			// The clipboard data and its format list are checked before the editor; any null gives
			// false.
			IDataObject dataObject = Clipboard.GetDataObject();
			if (dataObject == null)
			{
				return false;
			}
			String[] formats = dataObject.GetFormats();
			if (formats == null)
			{
				return false;
			}
			if (_editor == null)
			{
				return false;
			}

			// Returns true on the first clipboard format the editor can paste.
			for (int i = 0; i < formats.Length; i++)
			{
				if (_editor.CanPaste(DataFormats.GetFormat(formats[i])))
				{
					return true;
				}
			}
			return false;
		}

		public void SelectAll()
		{
			if (_editor != null)
			{
				_editor.SelectAll();
			}
		}

		public void EditPaste()
		{
			if (_editor == null)
				return;
			_editor.Paste();
		}

		/// <summary>
		/// Uses the length cached by OnRTFSelectionChanged, which can lag behind the editor until
		/// its next SelectionChanged.
		/// </summary>
		public bool CanEditCopy() => _selectionLength != 0;

		public void EditCopy()
		{
			if (_editor == null)
				return;
			_editor.Copy();
		}

		public void EditCut()
		{
			if (_editor == null)
				return;
			_editor.Cut();
		}

		// By contract this doesn't go to the clipboard.
		public bool CanEditDelete() => CanEditCopy();

		public void EditDelete()
		{
			if (_editor == null)
				return;
			// A selection is cleared; with no selection, a synthetic Delete key is posted to the editor.
			// Nothing goes to the clipboard.
			if (_editor.SelectionLength > 0)
				_editor.SelectedText = string.Empty;
			else
				DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef(_editor, _editor.Handle),
				(int)StructWindowMessages.WM_KEYDOWN,
				(int)Keys.Delete, 0);
		}

		Color IRichEditDesignTarget.BackColor
		{
			get { return _editor.BackColor; }
			// Colors with any transparency become white; e.g. Color.Transparent shows as white.
			set { _editor.BackColor = value.A == 255 ? value : Color.White; }
		}

		Color IRichEditDesignTarget.ForeColor
		{
			// Reads and writes the selection's color, not a color for the whole control.
			get { return _editor.SelectionColor; }
			set { _editor.SelectionColor = value; }
		}

		GrapeCity.ActiveReports.Document.Drawing.Font IRichEditDesignTarget.SelectionFont
		{
			get
			{
				return FontConverter3.ToSection(_editor.SelectionFont);
			}
			set
			{
				_editor.SelectionFont = FontConverter3.ToGdi(value);
			}
		}

		string IRichEditDesignTarget.RTF
		{
			get { return _editor.Rtf; }
			set { _editor.Rtf = value; }
		}

		string IRichEditDesignTarget.SelectedText
		{
			get { return _editor.SelectedText; }
			set { _editor.SelectedText = value; }
		}

		GrapeCity.ActiveReports.Document.Section.TextAlignment IRichEditDesignTarget.SelectionAlignment
		{
			get
			{
				// Any other alignment reads as Left.
				switch (_editor.SelectionAlignment)
				{
					case HorizontalAlignment.Left:	 return GrapeCity.ActiveReports.Document.Section.TextAlignment.Left;
					case HorizontalAlignment.Right:	return GrapeCity.ActiveReports.Document.Section.TextAlignment.Right;
					case HorizontalAlignment.Center: return GrapeCity.ActiveReports.Document.Section.TextAlignment.Center;
					default: return GrapeCity.ActiveReports.Document.Section.TextAlignment.Left;
				}
			}
			set
			{
				// Values other than Left, Right and Center, such as Justify, leave the alignment
				// unchanged here; SetSelAlignment is the member that handles Justify.
				switch (value)
				{
					case GrapeCity.ActiveReports.Document.Section.TextAlignment.Left:
						_editor.SelectionAlignment = HorizontalAlignment.Left;
						break;
					case GrapeCity.ActiveReports.Document.Section.TextAlignment.Right:
						_editor.SelectionAlignment = HorizontalAlignment.Right;
						break;
					case GrapeCity.ActiveReports.Document.Section.TextAlignment.Center:
						_editor.SelectionAlignment = HorizontalAlignment.Center;
						break;
				}
			}
		}

		bool IRichEditDesignTarget.SelectionBullet
		{
			get { return _editor.SelectionBullet; }
			set { _editor.SelectionBullet = value;  }
		}

		float IRichEditDesignTarget.SelectionCharOffset
		{
			// Divides editor units by 72 on read and multiplies with truncation on write; e.g. 144
			// reads as 2, and 0.51 writes as 36. The three indent properties below convert the
			// same way.
			get { return ((float)_editor.SelectionCharOffset) / 72f; }
			set { _editor.SelectionCharOffset = (int)(value*72f); }
		}

		float IRichEditDesignTarget.SelectionHangingIndent
		{
			get { return _editor.SelectionHangingIndent / 72f; }
			set { _editor.SelectionHangingIndent = (int)(value*72f); }
		}

		float IRichEditDesignTarget.SelectionIndent
		{
			get { return _editor.SelectionIndent / 72f; }
			set { _editor.SelectionIndent = (int)(value*72f); }
		}

		float IRichEditDesignTarget.SelectionRightIndent
		{
			get { return _editor.SelectionRightIndent / 72f; }
			set { _editor.SelectionRightIndent = (int)(value*72f); }
		}

		int IRichEditDesignTarget.SelectionStart
		{
			get { return _editor.SelectionStart; }
			set { _editor.SelectionStart = value; }
		}

		Color IRichEditDesignTarget.SelectionBackColor
		{
			get { return _editor.SelectionBackColor; }
			// Same opacity rule as BackColor.
			set { _editor.SelectionBackColor = value.A == 255 ? value : Color.White; }
		}

		int _selectionLength;

		int IRichEditDesignTarget.SelectionLength
		{
			// The getter returns the cached length while the setter writes the editor directly;
			// the cache catches up when the editor raises SelectionChanged.
			get { return _selectionLength; }
			set { _editor.SelectionLength = value; }
		}

		bool IRichEditDesignTarget.SelectionProtected
		{
			get { return _editor.SelectionProtected; }
			set { _editor.SelectionProtected = value; }
		}

		string IRichEditDesignTarget.Text
		{
			get { return _editor.Text; }
			set { _editor.Text = value; }
		}

		string IRichEditDesignTarget.Html
		{
			// Html and Text both read and write the editor's plain Text.
			get { return _editor.Text; }
			set { _editor.Text = value; }
		}

		void IRichEditDesignTarget.Clear()
		{
			if (_editor == null)
				return;
			_editor.Clear();
		}

		void IRichEditDesignTarget.LoadFile(Stream stream, RichTextType streamType)
		{
			if (_editor == null)
				return;
			// Updates _type so Deactivate writes back to the property that matches the loaded
			// content; HTML is loaded as plain text.
			_type = streamType;
			_editor.LoadFile(stream, (streamType == RichTextType.Html) ? RichTextBoxStreamType.PlainText : RichTextBoxStreamType.RichText);
		}

		#region RTF key fake

		internal void KeyPressUp()
		{
			if (_editor == null)
				return;

			// A key-down followed by a key-up moves the caret as a real arrow key press would; the
			// next three methods do the same for the other arrows.
			DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef(_editor, _editor.Handle), (int)StructWindowMessages.WM_KEYDOWN, (int)Keys.Up, 0);
			DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef(_editor, _editor.Handle), (int)StructWindowMessages.WM_KEYUP, (int)Keys.Up, 0);
		}

		internal void KeyPressDown()
		{
			if (_editor == null)
				return;

			DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef(_editor, _editor.Handle), (int)StructWindowMessages.WM_KEYDOWN, (int)Keys.Down, 0);
			DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef(_editor, _editor.Handle), (int)StructWindowMessages.WM_KEYUP, (int)Keys.Down, 0);
		}

		internal void KeyPressLeft()
		{
			if (_editor == null)
				return;

			DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef(_editor, _editor.Handle), (int)StructWindowMessages.WM_KEYDOWN, (int)Keys.Left, 0);
			DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef(_editor, _editor.Handle), (int)StructWindowMessages.WM_KEYUP, (int)Keys.Left, 0);
		}

		internal void KeyPressRight()
		{
			if (_editor == null)
				return;

			DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef(_editor, _editor.Handle), (int)StructWindowMessages.WM_KEYDOWN, (int)Keys.Right, 0);
			DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef(_editor, _editor.Handle), (int)StructWindowMessages.WM_KEYUP, (int)Keys.Right, 0);
		}

		#endregion

		#region Redo, Undo

		internal void EditUndo()
		{
			if (_editor == null)
				return;
			_editor.Undo();
		}

		internal void EditRedo()
		{
			if (_editor == null)
				return;

			_editor.Redo();
		}
		#endregion
	}
}
