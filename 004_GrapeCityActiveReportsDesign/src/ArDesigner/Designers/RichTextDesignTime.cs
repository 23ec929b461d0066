/*
 * Puts a report rich text control into in-place editing by hosting a WinForms RichTextBox (an HTML
 * or RTF editor) over the design surface, and carries formatting, clipboard and caret commands
 * through to it. SetTarget must come first to supply the control, surface and bounds; Activate
 * then builds the editor, wires its events and registers itself as the control's DesignTarget.
 * Deactivate writes the edited text back through a property setter before tearing the editor down,
 * while DeactivateImmediate tears it down without saving. Selection changes are cached and
 * re-raised as SelectionChanged so that command state such as copy and delete can be queried
 * without touching the editor.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Controls.Design;
using CalroRenamics.Globalization;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.Behaviors;
using IMenuCommandService = System.ComponentModel.Design.IMenuCommandService;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	[ComVisible(false)]
	internal class RichTextDesignTime : IRichEditDesignTarget
	{
		/// <summary>
		/// Win32 rich edit message and mask/effect bits, passed to GetFontState for each font style
		/// query.
		/// </summary>
		private const int EM_GETCHARFORMAT = 0x043A;
		private const int SCF_SELECTION = 1;
		private const int CFM_BOLD = 1;
		private const int CFE_BOLD = 1;
		private const int CFM_ITALIC = 2;
		private const int CFE_ITALIC = 2;
		private const int CFM_UNDERLINE = 4;
		private const int CFE_UNDERLINE = 4;

		/// <summary>
		/// Resolved lazily by EUDService from the control's site; stays null until a site is
		/// present.
		/// </summary>
		private IARDesignerService _endUserDesignerService;
		private SectionReportModel.RichTextBox _arControl;
		private Control _surface;
		private RichTextBox _editor;
		private SectionReportModel.RichTextType _type;
		private Rectangle _controlRect;
		/// <summary>
		/// Applied to the editor only inside Activate, so SetZoom on an already active editor does
		/// not change its zoom until the next activation.
		/// </summary>
		private float _zoomVal = 1;
		/// <summary>
		/// Updated only from the editor's SelectionChanged event; CanEditCopy, CanEditDelete and
		/// the interface SelectionLength getter read this cached value.
		/// </summary>
		private int _selectionLength;
		private bool _isActive;

		internal IARDesignerService EUDService
		{
			get
			{
				// The lookup is retried on each access while nothing is cached, and the first
				// non-null service found is kept.
				if (_endUserDesignerService == null)
					if (_arControl as System.ComponentModel.IComponent != null)
						if (((System.ComponentModel.IComponent)_arControl).Site != null)
							_endUserDesignerService = ((System.ComponentModel.IComponent)_arControl).Site.GetService(typeof(IARDesignerService)) as IARDesignerService;

				return _endUserDesignerService;
			}
		}
		
		#region IRichEditDesignTarget members

		/// <summary>
		/// Only stores references; nothing is shown until Activate, which needs all three values
		/// set.
		/// </summary>
		public void SetTarget(SectionReportModel.RichTextBox arControl, Control surface, Rectangle controlRect)
		{
			_arControl = arControl;
			_surface = surface;
			_controlRect = controlRect;
		}

		internal SectionReportModel.ARControl Control
		{
			get { return _arControl; }
		}

		public bool IsActive
		{
			get { return _isActive; }
		}

		public void SetZoom(float value)
		{
			_zoomVal = value;
		}

		private void RTFFontPropChanged(object sender, EventArgs e)
		{
			if (_arControl != null)
			{
				_editor.SelectionFont = GrapeCity.ActiveReports.Design.Win.Internal.GdiConversionExtensions.ToGdi(_arControl.Font);
			}
		}

		/// <summary>
		/// Needs SetTarget first: the control, surface and bounds are all read here, and the
		/// control's Html or RTF becomes the editor's initial content.
		/// </summary>
		public void Activate(SectionReportModel.RichTextType type)
		{
			// Deactivate ends in CloseDesignSurface, which nulls the control and surface, so both
			// are saved and restored to allow re-activation on the same target; _controlRect is
			// not cleared and needs no restore.
			if (_isActive)
			{
				var arControl = _arControl;
				var surface = _surface;
				Deactivate();
				_arControl = arControl;
				_surface = surface;
			}

			if (type == SectionReportModel.RichTextType.Html)
			{
				_editor = new HtmlRichTextEditor();
				_editor.Font = SystemFonts.MenuFont;
				_editor.Text = _arControl.Html;
				// Two nested BeginInvoke posts, with DoEvents between them, so Highlight runs only
				// after the messages already queued by loading the page have been handled.
				_surface.BeginInvoke(new MethodInvoker(delegate
				{
					Application.DoEvents();      // flush messages to make sure page is filled
					_surface.BeginInvoke(new MethodInvoker(delegate { ((HtmlRichTextEditor)_editor).Highlight(); }));
				}));
			}
			else
			{
				_editor = new RtfRichTextEditor();
				_editor.Rtf = _arControl.RTF;
			}
			_type = type;
			((IRichEditDesignTarget)this).BackColor = _arControl.BackColor;
			_editor.SelectionColor = _arControl.ForeColor;
			Rectangle rect = _controlRect;
			_editor.Multiline = _arControl.Multiline;
			_editor.MaxLength = _arControl.MaxLength;
			_editor.Location = rect.Location;
			_editor.HideSelection = false;
			_editor.Size = rect.Size;
			_surface.Controls.Add(_editor);
			_editor.BorderStyle = System.Windows.Forms.BorderStyle.None;
			// Scales the control's bullet indent by the horizontal DPI; for example dpiX 96 and
			// BulletIndent 0.25 give 24.
			_editor.BulletIndent = (int)(Globals.dpiX * _arControl.BulletIndent);

			if (type == SectionReportModel.RichTextType.Html)
			{
				_editor.Font = SystemFonts.MenuFont;
				_editor.Text = _arControl.Html;
			}
			else
			{
				_editor.Rtf = _arControl.RTF;
			}

			_editor.MouseUp += OnRTFMouseUp;

			_editor.SelectionChanged += OnRTFSelectionChanged;
			_editor.TextChanged += OnRTFTextChanged;
			_editor.Protected += OnRTFProtected;
			_editor.KeyDown += OnRTFKeyDown;
			// Repaints a margin of 16 on every side, so a 100x20 box at (10,10) invalidates
			// (-6,-6) with size 132x52.
			rect.Inflate(16, 16);
			_surface.Invalidate(rect);
			_editor.ZoomFactor = _zoomVal;
			_editor.Show();
			_editor.Focus();
			// Set before raising SelectionChanged so listeners see the editor as active and can
			// query its selection.
			_isActive = true;
			OnSelectionChanged();
			_arControl.DesignTarget = this;
		}

		internal bool IsActivated()
		{
			return _editor != null;
		}

		public RichTextBox EditBox
		{
			get
			{
				return _editor;
			}
		}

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

		/// <summary>
		/// Does nothing for a control without a site, because the menu service comes from that
		/// site.
		/// </summary>
		private void ShowContextMenu(Point pt)
		{
			if (!(_arControl is System.ComponentModel.IComponent) || ((System.ComponentModel.IComponent)_arControl).Site == null)
				return;

			var showMenu = false;

			// The designer service may set showMenu to true, which suppresses the built-in menu
			// below.
			if (EUDService != null)
				EUDService.OnContextMenuOpen(_arControl, ContextMenuTypes.RichText, ref showMenu);

			var menuCommandService = ((System.ComponentModel.IComponent)_arControl).Site.GetService(typeof(IMenuCommandService)) as IMenuCommandService;
			if (menuCommandService == null || showMenu)
				return;

			// The point is relative to the editor, so the keyboard path (an empty point) opens the
			// menu at the editor's top-left corner.
			pt = _editor.PointToScreen(pt);
			menuCommandService.ShowContextMenu(ARMenuCommands.SelectedRtfMenu, pt.X, pt.Y);
		}

		private void OnRTFKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Apps)
				ShowContextMenu(new Point());
		}

		public event EventHandler SelectionChanged;

		public event EventHandler RTFTextChanged;

		/// <summary>
		/// Clears protection on the current selection whenever the editor reports an attempt to
		/// change protected text.
		/// </summary>
		private void OnRTFProtected(object sender, EventArgs e)
		{
			_editor.SelectionProtected = false;
		}

		private void OnRTFTextChanged(object sender, EventArgs e)
		{
			if (RTFTextChanged != null)
				RTFTextChanged(this, EventArgs.Empty);
		}

		private void OnRTFSelectionChanged(object sender, EventArgs e)
		{
			// Protection is also cleared on every selection change, so protected runs do not stay
			// protected in this editor.
			_editor.SelectionProtected = false;

			_selectionLength = _editor.SelectionLength;
			OnSelectionChanged();
		}

		private void OnSelectionChanged()
		{
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Saves the editor content back to the control before closing; the font handler is removed
		/// first, even when already inactive.
		/// </summary>
		public void Deactivate()
		{
			RemoveFontChangedHandler();
			if (!_isActive)
			{
				return;
			}

			if (_type == SectionReportModel.RichTextType.Html)
			{
				string html = _editor.Text;
				// DesignTarget is cleared before the property is set, so the control no longer
				// points at this editor while the new value is applied.
				_arControl.DesignTarget = null;
				BehaviorsImpl.SetProperty<string>(_arControl, "Html", html);
				CloseDesignSurface();
				return;
			}
			else
			{
				string html = _editor.Rtf;
				// NUL characters in the RTF string are replaced with spaces before it is stored on
				// the control.
				if (html != null)
					html = html.Replace((char)0x00, (char)0x20);

				_arControl.DesignTarget = null;
				BehaviorsImpl.SetProperty<string>(_arControl, "RTF", html);
				CloseDesignSurface();
				return;
			}
		}

		/// <summary>
		/// Closes the editor without writing its content back, discarding unsaved edits.
		/// </summary>
		public void DeactivateImmediate()
		{
			RemoveFontChangedHandler();
			if (!_isActive)
			{
				return;
			}

			CloseDesignSurface();
		}

		private delegate void UpdateCommand<StateType>(System.ComponentModel.Design.CommandID commandID, StateType state);

		/// <summary>
		/// _isActive is forced false while the Font value-changed handler is removed and then
		/// restored to its earlier value, so callers see no change in state.
		/// </summary>
		private void RemoveFontChangedHandler()
		{
			if (null != _arControl)
			{
				bool wasActive = this._isActive;
				this._isActive = false;
				var descriptor = System.ComponentModel.TypeDescriptor.GetProperties(_arControl).Find("Font", false);
				descriptor.RemoveValueChanged(this._arControl, RTFFontPropChanged);
				this._isActive = wasActive;
			}
		}

		/// <summary>
		/// Unhooks every editor event wired in Activate, removes the editor from the surface,
		/// repaints the same inflated area, and drops all references so IsActivated turns false.
		/// </summary>
		private void CloseDesignSurface()
		{
			if (!_isActive)
			{
				return;
			}
			_arControl.DesignTarget = null;
			OnSelectionChanged();
			_isActive = false;
			_editor.MouseUp -= OnRTFMouseUp;
			_editor.SelectionChanged -= OnRTFSelectionChanged;
			_editor.TextChanged -= OnRTFTextChanged;
			_editor.Protected -= OnRTFProtected;
			_editor.KeyDown -= OnRTFKeyDown;
			_surface.Controls.Remove(_editor);
			Rectangle rect = _controlRect;
			rect.Inflate(16, 16);
			_surface.Invalidate(rect);
			_editor = null;
			_surface = null;
			_arControl = null;
		}

		/// <summary>
		/// Blank or whitespace-only names are ignored; otherwise the name, wrapped as "[!" + name +
		/// "]", replaces the current selection.
		/// </summary>
		public void InsertField(string fieldName)
		{
			if (!_isActive || _editor == null)
			{
				return;
			}

			if (string.IsNullOrEmpty(fieldName) || fieldName.Trim().Length == 0)
			{
				return;
			}

			var start = _editor.SelectionStart;
			_editor.SelectedText = "[!" + fieldName + "]";
			_editor.SelectionStart = start;
			_editor.SelectionLength = fieldName.Length;
		}

		/// <summary>
		/// The helper's -1 result becomes null; any other value is divided by 20, so 240 returns
		/// "12".
		/// </summary>
		public string GetSelFontSize()
		{
			var rtn = DDRichTextBoxExtension.GetSelFontSize(_editor);
			if (rtn == -1.0f)
				return null;
			else
			{
				rtn = rtn / 20.0f;
				return rtn.ToString();
			}
		}

		public void SetSelFontSize(string val)
		{
			if (_editor == null)
				return;
			// Convert.ToSingle parses the text with the current culture and throws on text it
			// cannot parse.
			DDRichTextBoxExtension.SetSelFontSize(_editor, Convert.ToSingle(val));
		}

		public string GetSelFontName()
		{
			return DDRichTextBoxExtension.GetSelFontName(_editor);
		}

		public void SetSelFontName(string newName)
		{
			DDRichTextBoxExtension.SetSelFontName(_editor, newName);
		}

		public void ToggleSelBold()
		{
			DDRichTextBoxExtension.ToggleSelectionBold(_editor);
			OnSelectionChanged();
		}

		public void ToggleSelItalic()
		{
			DDRichTextBoxExtension.ToggleSelectionItalic(_editor);
			OnSelectionChanged();
		}

		public void ToggleSelUnderline()
		{
			DDRichTextBoxExtension.ToggleSelectionUnderline(_editor);
			OnSelectionChanged();
		}

		public bool ParagraphBullet
		{
			get
			{
				return _editor.SelectionBullet;
			}
		}

		/// <summary>
		/// Flips bullets for the selected paragraphs based on the state reported for the current
		/// selection.
		/// </summary>
		public void ToggleBullet()
		{
			_editor.SelectionBullet = !_editor.SelectionBullet;
		}

		public void Indent()
		{
			var indent = _editor.SelectionIndent;
			indent += 16;
			_editor.SelectionIndent = indent;
		}

		/// <summary>
		/// Steps back by 16 and clamps at zero, so an indent of 10 becomes 0 rather than -6.
		/// </summary>
		public void Outdent()
		{
			var indent = _editor.SelectionIndent;
			indent -= 16;
			if (indent < 0)
				indent = 0;
			_editor.SelectionIndent = indent;
		}

		/// <summary>
		/// Picks the ANSI or wide CHARFORMAT layout to match the system character size. After
		/// EM_GETCHARFORMAT, a mask bit stays set only if that attribute is the same across the
		/// whole selection, so mixed selections and a missing editor both report false.
		/// </summary>
		private bool GetFontState(int mask, int effect)
		{
			if (_editor == null)
				return false;
			if (Marshal.SystemDefaultCharSize == 1)
			{
				var cf = new RichEditNative.CHARFORMATA();
				cf.dwMask = mask;
				NativeMessaging.SendMessage(new HandleRef(null, _editor.Handle), EM_GETCHARFORMAT, SCF_SELECTION, cf);
				if ((cf.dwMask & mask) != 0)
					return ((cf.dwEffects & effect) != 0);
			}
			else
			{
				var cf = new RichEditNative.CHARFORMATW();
				cf.dwMask = mask;
				NativeMessaging.SendMessage(new HandleRef(null, _editor.Handle), EM_GETCHARFORMAT, SCF_SELECTION, cf);
				if ((cf.dwMask & mask) != 0)
					return ((cf.dwEffects & effect) != 0);
			}
			return false;
		}

		public bool IsHtml
		{
			get { return _type == SectionReportModel.RichTextType.Html; }
		}

		public bool FontBold
		{
			get
			{
				return GetFontState(CFM_BOLD, CFE_BOLD);
			}
		}

		public bool FontItalic
		{
			get
			{
				return GetFontState(CFM_ITALIC, CFE_ITALIC);
			}
		}

		public bool FontUnderline
		{
			get
			{
				return GetFontState(CFM_UNDERLINE, CFE_UNDERLINE);
			}
		}

		/// <summary>
		/// Maps Left to 0, Right to 1, Center to 2, and any other alignment to -1.
		/// </summary>
		public int GetSelAlignment()
		{
			HorizontalAlignment a = _editor.SelectionAlignment;
			switch (a)
			{
				case HorizontalAlignment.Left: return 0;
				case HorizontalAlignment.Center: return 2;
				case HorizontalAlignment.Right: return 1;
				default: return -1;
			}
		}

		public void SetSelAlignment(Document.Section.TextAlignment alignment)
		{
			switch (alignment)
			{
				case Document.Section.TextAlignment.Left: _editor.SelectionAlignment = HorizontalAlignment.Left; break;
				case Document.Section.TextAlignment.Center: _editor.SelectionAlignment = HorizontalAlignment.Center; break;
				case Document.Section.TextAlignment.Right: _editor.SelectionAlignment = HorizontalAlignment.Right; break;
				// Justify has no HorizontalAlignment value, so it is set through the extension
				// helper instead.
				case Document.Section.TextAlignment.Justify: DDRichTextBoxExtension.SetAlignment(_editor, 4); break;
			}
		}

		/// <summary>
		/// True as soon as any one clipboard format is one the editor can paste; false when there
		/// is no clipboard data, no format list or no editor.
		/// </summary>
		public bool CanEditPaste()
		{
			var data = Clipboard.GetDataObject();
			if (data == null)
				return false;
			var formats = data.GetFormats();
			if (formats == null)
				return false;
			if (this._editor == null)
				return false;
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
			if (this._editor != null)
				_editor.SelectAll();
		}

		public void EditPaste()
		{
			if (_editor == null)
				return;
			_editor.Paste();
		}

		/// <summary>
		/// Based on the cached selection length, so it reflects the last SelectionChanged event
		/// rather than querying the editor.
		/// </summary>
		public bool CanEditCopy()
		{
			return _selectionLength != 0;
		}

		public void EditCopy()
		{
			if (this._editor == null)
				return;
			_editor.Copy();
		}

		public void EditCut()
		{
			if (this._editor == null)
				return;
			_editor.Cut();
		}

		public bool CanEditDelete()
		{
			return CanEditCopy();
		}

		public void EditDelete()
		{
			if (_editor == null)
				return;
			// Removes the selected text, then sends an extra message to the editor window.
			_editor.SelectedText = string.Empty;
			// ugly hack to get control to update
			var handle = new HandleRef(_editor, _editor.Handle);
			DDRichTextBoxExtension.SendMessage2(handle, 0x0100, 46, 0);
		}

		Color IRichEditDesignTarget.BackColor
		{
			get { return _editor.BackColor; }
			// Any color that is not fully opaque is replaced with white.
			set { _editor.BackColor = (value.A != 255) ? Color.White : value; }
		}

		Color IRichEditDesignTarget.ForeColor
		{
			get { return _editor.SelectionColor; }
			set { _editor.SelectionColor = value; }
		}

		Document.Drawing.Font IRichEditDesignTarget.SelectionFont
		{
			get { return GrapeCity.ActiveReports.Design.Win.Internal.GdiConversionExtensions.ToSection(_editor.SelectionFont); }
			set { _editor.SelectionFont = GrapeCity.ActiveReports.Design.Win.Internal.GdiConversionExtensions.ToGdi(value); }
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

		Document.Section.TextAlignment IRichEditDesignTarget.SelectionAlignment
		{
			get
			{
				switch (_editor.SelectionAlignment)
				{
					case HorizontalAlignment.Center: return Document.Section.TextAlignment.Center;
					case HorizontalAlignment.Right: return Document.Section.TextAlignment.Right;
					case HorizontalAlignment.Left:
					default:
						return Document.Section.TextAlignment.Left;
				}
			}
			set
			{
				switch (value)
				{
					case Document.Section.TextAlignment.Left: _editor.SelectionAlignment = HorizontalAlignment.Left; break;
					case Document.Section.TextAlignment.Right: _editor.SelectionAlignment = HorizontalAlignment.Right; break;
					case Document.Section.TextAlignment.Center: _editor.SelectionAlignment = HorizontalAlignment.Center; break;
					default: break;
				}
			}
		}

		bool IRichEditDesignTarget.SelectionBullet
		{
			get { return _editor.SelectionBullet; }
			set { _editor.SelectionBullet = value; }
		}

		float IRichEditDesignTarget.SelectionCharOffset
		{
			// Editor values are divided by 72 on read and multiplied by 72 and truncated on write,
			// so 144 reads as 2.0 and 0.5 writes as 36; the three indent properties below use the
			// same scale.
			get { return _editor.SelectionCharOffset / 72.0f; }
			set { _editor.SelectionCharOffset = (int)(value * 72.0f); }
		}

		float IRichEditDesignTarget.SelectionHangingIndent
		{
			get { return _editor.SelectionHangingIndent / 72.0f; }
			set { _editor.SelectionHangingIndent = (int)(value * 72.0f); }
		}

		float IRichEditDesignTarget.SelectionIndent
		{
			get { return _editor.SelectionIndent / 72.0f; }
			set { _editor.SelectionIndent = (int)(value * 72.0f); }
		}

		float IRichEditDesignTarget.SelectionRightIndent
		{
			get { return _editor.SelectionRightIndent / 72.0f; }
			set { _editor.SelectionRightIndent = (int)(value * 72.0f); }
		}

		int IRichEditDesignTarget.SelectionStart
		{
			get { return _editor.SelectionStart; }
			set { _editor.SelectionStart = value; }
		}

		Color IRichEditDesignTarget.SelectionBackColor
		{
			get { return _editor.SelectionBackColor; }
			set { _editor.SelectionBackColor = (value.A != 255) ? Color.White : value; }
		}

		int IRichEditDesignTarget.SelectionLength
		{
			// Reads the cached length, while the setter writes straight to the editor; the cache
			// catches up when the editor raises SelectionChanged.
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

		/// <summary>
		/// Shares the editor's Text with the Text property; in HTML mode the editor text is the
		/// markup itself.
		/// </summary>
		string IRichEditDesignTarget.Html
		{
			get { return _editor.Text; }
			set { _editor.Text = value; }
		}

		void IRichEditDesignTarget.Clear()
		{
			if (this._editor == null)
				return;
			_editor.Clear();
		}

		void IRichEditDesignTarget.LoadFile(System.IO.Stream stream, SectionReportModel.RichTextType type)
		{
            if (this._editor == null)
                return;

			_type = type;
            // Only Rtf loads as rich text; every other type, Html included, loads as plain text,
            // and _type is updated even though the editor was created for the earlier type.
            _editor.LoadFile(stream, (type == SectionReportModel.RichTextType.Rtf) ? RichTextBoxStreamType.RichText : RichTextBoxStreamType.PlainText);
        }

		internal void KeyPressUp()
		{
			if (this._editor == null)
				return;
			// Each caret method sends the same code to the editor window twice, first with 0x0100
			// and then with 0x0101.
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0100, 38, 0);
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0101, 38, 0);
		}

		internal void KeyPressDown()
		{
			if (this._editor == null)
				return;
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0100, 40, 0);
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0101, 40, 0);
		}

		internal void KeyPressLeft()
		{
			if (this._editor == null)
				return;
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0100, 37, 0);
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0101, 37, 0);
		}

		internal void KeyPressRight()
		{
			if (this._editor == null)
				return;
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0100, 39, 0);
			DDRichTextBoxExtension.SendMessage2(new HandleRef(_editor, _editor.Handle), 0x0101, 39, 0);
		}

		internal void EditUndo()
		{
			if (this._editor == null)
				return;
			_editor.Undo();
		}

		internal void EditRedo()
		{
			if (this._editor == null)
				return;
			_editor.Redo();
		}
		#endregion // IRichEditDesignTarget members
	}
}
