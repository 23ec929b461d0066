/*
 * Wraps a borderless multiline SelectionTextBox as an in-place text editor for an ARControl and
 * relays its text, selection, focus-loss and alignment changes as its own events. Font and
 * alignment are converted between report-model types and Windows Forms types on each get and set.
 * The _suppressLostFocus flag is raised while alignment is set or TextChanged handlers run, so
 * focus moves caused by that work do not raise LostFocus. Right click or the Apps key opens a
 * context menu through services taken from the wrapped control's Site.
 */
using System;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Document.Drawing;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using WF = System.Windows.Forms;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	internal sealed class TextBoxExt : IDisposable
	{
    /// <summary>
    /// The control being edited; its Site supplies the services that GetService looks up.
    /// </summary>
    private readonly ARControl _control;
    private readonly SelectionTextBox _editor;
    /// <summary>
    /// While true, OnLostFocus drops the editor's Leave events. Callers can also set it through
    /// SuppressLostFocus.
    /// </summary>
    private bool _suppressLostFocus;
    /// <summary>
    /// Windows Forms alignment has no justify value, so Justify is kept here while the editor
    /// itself stays left-aligned.
    /// </summary>
    private bool _textAlignmentEqualsToJustify;

    public event EventHandler SelectionChanged;

    public event EventHandler FontChanged;

    public event EventHandler<TextBoxExt.AlignmentChangedEventArgs> AlignmentChanged;

    public event EventHandler LostFocus;

    public event EventHandler TextChanged;

        /// <summary>
        /// Hooks the five editor events this wrapper relays. Dispose must unhook the same five.
        /// </summary>
        public TextBoxExt(ARControl control)
		{
			this._control = control;
			this._editor = new SelectionTextBox
			{
				BorderStyle = WF.BorderStyle.None,
				Multiline = true,
				ContextMenuStrip = new WF.ContextMenuStrip
				{
					Renderer = ColorableToolStrip.Instance,
					Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont,
				},
			};
			this._editor.MouseUp += this.OnMouseUp;
			this._editor.Leave += this.OnLostFocus;
			this._editor.TextChanged += this.OnTextChanged;
			this._editor.KeyDown += this.OnKeyDown;
            this._editor.SelectionChanged += this.OnSelectionChanged;
		}

    private void OnSelectionChanged(object sender, EventArgs eventArgs)
    {
      EventHandler selectionChanged = this.SelectionChanged;
      if (selectionChanged == null)
        return;
      selectionChanged((object) this, EventArgs.Empty);
    }

    internal SelectionTextBox Box
    {
      get
      {
        return this._editor;
      }
    }

    public bool SuppressLostFocus
    {
      get
      {
        return this._suppressLostFocus;
      }
      set
      {
        this._suppressLostFocus = value;
      }
    }

    public string Text
    {
      get
      {
        return this._editor.Text;
      }
      set
      {
        this._editor.Text = value;
      }
    }

    public System.Drawing.RectangleF Bounds
    {
      get
      {
        // Widening Rectangle to RectangleF is exact, but the setter rounds, so fractional bounds
        // are lost on a round trip: an X of 10.6 is stored and read back as 11.
        return (System.Drawing.RectangleF) this._editor.Bounds;
      }
      set
      {
        this._editor.Bounds = System.Drawing.Rectangle.Round(value);
      }
    }

    public bool WordWrap
    {
      get
      {
        return this._editor.WordWrap;
      }
      set
      {
        this._editor.WordWrap = value;
      }
    }

    /// <summary>
    /// Each get builds a report-model font from the editor's GDI font, and each set converts it
    /// back. ToggleFontStyle relies on both directions.
    /// </summary>
    public GrapeCity.ActiveReports.Document.Drawing.Font Font
    {
      get
      {
        return GrapeCity.ActiveReports.Design.Win.Internal.GdiConversionExtensions.ToSection(this._editor.Font);
      }
      set
      {
        this._editor.Font = GrapeCity.ActiveReports.Design.Win.Internal.GdiConversionExtensions.ToGdi(value);
      }
    }

    public System.Drawing.Color ForeColor
    {
      get
      {
        return this._editor.ForeColor;
      }
      set
      {
        this._editor.ForeColor = value;
      }
    }

    public System.Drawing.Color BackColor
    {
      get
      {
        return this._editor.BackColor;
      }
      set
      {
        // Any alpha below 255 is replaced by white. For example, Color.FromArgb(128, Color.Red)
        // becomes White, while opaque red is kept.
        this._editor.BackColor = value.A != byte.MaxValue ? System.Drawing.Color.White : value;
      }
    }

    public bool RightToLeft
    {
      get
      {
        return this._editor.RightToLeft == WF.RightToLeft.Yes;
      }
      set
      {
        this._editor.RightToLeft = value ? WF.RightToLeft.Yes : WF.RightToLeft.No;
      }
    }

    public TextAlignment TextAlignment
    {
      get
      {
        // The justify flag takes precedence over the editor's own alignment, which is Left in that
        // case.
        if (this._textAlignmentEqualsToJustify)
          return TextAlignment.Justify;
        switch (this._editor.TextAlign)
        {
          case WF.HorizontalAlignment.Center:
            return TextAlignment.Center;
          case WF.HorizontalAlignment.Right:
            return TextAlignment.Right;
          default:
            return TextAlignment.Left;
        }
      }
      set
      {
        // Focus loss is muted while the editor is realigned and AlignmentChanged handlers run, and
        // it is unmuted afterwards.
        this._suppressLostFocus = true;
        this._textAlignmentEqualsToJustify = false;
        switch (value)
        {
          case TextAlignment.Center:
            this._editor.TextAlign = WF.HorizontalAlignment.Center;
            break;
          case TextAlignment.Right:
            this._editor.TextAlign = WF.HorizontalAlignment.Right;
            break;
          case TextAlignment.Justify:
            this._textAlignmentEqualsToJustify = true;
            this._editor.TextAlign = WF.HorizontalAlignment.Left;
            break;
          default:
            this._editor.TextAlign = WF.HorizontalAlignment.Left;
            break;
        }
        // The event is raised with the requested value, so Justify is reported as Justify even
        // though the editor shows Left.
        this.OnAlignmentChanged(value);
        this._suppressLostFocus = false;
      }
    }

    public void Dispose()
    {
      // New delegate instances still detach the handlers, because delegate equality compares the
      // target and the method.
      this._editor.MouseUp -= new WF.MouseEventHandler(this.OnMouseUp);
      this._editor.Leave -= new EventHandler(this.OnLostFocus);
      this._editor.TextChanged -= new EventHandler(this.OnTextChanged);
      this._editor.KeyDown -= new WF.KeyEventHandler(this.OnKeyDown);
      this._editor.SelectionChanged -= new EventHandler(this.OnSelectionChanged);
      // The editor is disposed only when its native handle exists.
      if (!this._editor.IsHandleCreated)
        return;
      ((System.ComponentModel.Component) this._editor).Dispose();
    }

    /// <summary>
    /// Returns default(T) when the control is missing or has no Site. Otherwise it casts whatever
    /// the site returns for typeof(T).
    /// </summary>
    private T GetService<T>()
    {
      System.ComponentModel.IComponent control = (System.ComponentModel.IComponent) this._control;
      if (control == null || control.Site == null)
        return default (T);
      return (T) control.Site.GetService(typeof (T));
    }

    public void ToggleFontStyle(FontStyle style)
    {
      FontStyle fontStyle = this.Font.Style;
      // If fontStyle & style compares above Regular, the style's bits are cleared; otherwise they
      // are added. The result is a toggle of exactly those bits.
      FontStyle style1 = (fontStyle & style) > FontStyle.Regular ? fontStyle & ~style : fontStyle | style;
      // A new Font is built from the current one with the new style and assigned through Font,
      // which converts it to GDI. FontChanged is raised here and not by direct sets of Font.
      this.Font = new GrapeCity.ActiveReports.Document.Drawing.Font(this.Font, style1);
      this.OnFontChanged();
    }

    public void SelectAll()
    {
      this._editor.SelectAll();
      // SelectionChanged is raised directly here, independent of any notice from the editor
      // itself.
      if (this.SelectionChanged == null)
        return;
      this.SelectionChanged((object) this, EventArgs.Empty);
    }

    public void Undo()
    {
      // The CanUndo check means nothing happens when the editor has nothing to undo.
      if (!this._editor.CanUndo)
        return;
      this._editor.Undo();
    }

    public void Redo()
    {
    }

    public void Cut()
    {
      this._editor.Cut();
    }

    public void Copy()
    {
      this._editor.Copy();
    }

    public void Paste()
    {
      this._editor.Paste();
    }

    public void Delete()
    {
      // Sends one message with these arguments straight to the editor's window. Reading Handle
      // creates the native window if it does not exist yet.
      DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef((object) this._editor, this._editor.Handle), 256, 46, 0);
    }

    internal void KeyPressUp()
    {
      // Sends a pair of messages, first code 256 and then 257, with the same second argument. The
      // Down, Left and Right variants below differ only in that argument.
      DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef((object) this._editor, this._editor.Handle), 256, 38, 0);
      DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef((object) this._editor, this._editor.Handle), 257, 38, 0);
    }

    internal void KeyPressDown()
    {
      DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef((object) this._editor, this._editor.Handle), 256, 40, 0);
      DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef((object) this._editor, this._editor.Handle), 257, 40, 0);
    }

    internal void KeyPressLeft()
    {
      DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef((object) this._editor, this._editor.Handle), 256, 37, 0);
      DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef((object) this._editor, this._editor.Handle), 257, 37, 0);
    }

    internal void KeyPressRight()
    {
      DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef((object) this._editor, this._editor.Handle), 256, 39, 0);
      DDRichTextBoxExtension.SendMessage2(new System.Runtime.InteropServices.HandleRef((object) this._editor, this._editor.Handle), 257, 39, 0);
    }

    internal bool HasSelection
    {
      get
      {
        // Only a non-empty selection counts; a caret with no selection gives SelectionLength 0.
        return this._editor.SelectionLength > 0;
      }
    }

    private void OnFontChanged()
    {
      EventHandler fontChanged = this.FontChanged;
      if (fontChanged == null)
        return;
      fontChanged((object) this, EventArgs.Empty);
    }

    private void OnAlignmentChanged(TextAlignment alignment)
    {
      EventHandler<TextBoxExt.AlignmentChangedEventArgs> alignmentChanged = this.AlignmentChanged;
      if (alignmentChanged == null)
        return;
      alignmentChanged((object) this, new TextBoxExt.AlignmentChangedEventArgs(alignment));
    }

    private void OnLostFocus(object sender, EventArgs e)
    {
      // Focus loss is dropped while alignment is being set, while TextChanged handlers run, or
      // while a caller holds SuppressLostFocus.
      if (this._suppressLostFocus)
        return;
      EventHandler lostFocus = this.LostFocus;
      if (lostFocus == null)
        return;
      lostFocus((object) this, e);
    }

    private void OnMouseUp(object sender, WF.MouseEventArgs e)
    {
      // Only the right button opens the menu, at the click point in editor coordinates.
      if (e.Button != WF.MouseButtons.Right)
        return;
        this.ShowContextMenu(new System.Drawing.Point(e.X, e.Y));
    }

    private void ShowContextMenu(System.Drawing.Point pt)
    {
      // The designer service can veto the menu through cancel. Even without a veto, nothing shows
      // unless a menu command service is available.
      bool cancel = false;
      IARDesignerService service = this.GetService<IARDesignerService>();
      if (service != null)
        service.OnContextMenuOpen(this._control, ContextMenuTypes.RichText, ref cancel);
      System.ComponentModel.Design.IMenuCommandService service1 = this.GetService<System.ComponentModel.Design.IMenuCommandService>();
      if (service1 == null || cancel)
        return;
      // ShowContextMenu receives screen coordinates, so the point is converted from the editor's
      // client area.
      pt = this._editor.PointToScreen(pt);
      service1.ShowContextMenu(ReportDesigner.ARMenuCommands.SelectedScriptEditorMenu, pt.X, pt.Y);
    }

    private void OnKeyDown(object sender, WF.KeyEventArgs e)
    {
      if (e.KeyCode != WF.Keys.Apps)
        return;
      // The Apps key gives no pointer position, so the menu opens at the editor's client origin,
      // (0, 0), after conversion to screen coordinates.
      this.ShowContextMenu(new System.Drawing.Point());
    }

    private void OnTextChanged(object sender, EventArgs e)
    {
      // Focus loss is muted while TextChanged handlers run so their work does not surface as
      // LostFocus. The flag is then set to false, whatever its earlier value was.
      this._suppressLostFocus = true;
      EventHandler textChanged = this.TextChanged;
      if (textChanged != null)
        textChanged((object) this, e);
      this._suppressLostFocus = false;
    }

    /// <summary>
    /// Carries the alignment that was requested through the TextAlignment setter.
    /// </summary>
    internal class AlignmentChangedEventArgs : EventArgs
    {
      private readonly TextAlignment _alignment;

      public AlignmentChangedEventArgs(TextAlignment alignment)
      {
        this._alignment = alignment;
      }

      public TextAlignment Alignment
      {
        get
        {
          return this._alignment;
        }
      }
    }
  }
}
