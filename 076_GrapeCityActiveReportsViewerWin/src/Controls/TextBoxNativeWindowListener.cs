/*
 * Keeps a TextBox's text vertically centred by listening to the control's native window messages.
 * The listener attaches to the control's handle when that handle is created and releases it when
 * the handle is destroyed. After each size, font or position message, AlignTextMiddle works out a
 * text rectangle from the window bounds, the control's margins and its preferred height, and sends
 * that rectangle to the control. Dispose releases the handle and removes both event handlers.
 */
using System;
using System.Drawing;
using System.Security;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
  [SecuritySafeCritical]
  internal sealed class TextBoxNativeWindowListener : NativeWindow, IDisposable
  {
    private TextBox _textBox;
    private bool _disposed = false;

    public TextBoxNativeWindowListener(TextBox textBox)
    {
      _textBox = textBox;
      _textBox.HandleCreated += TextBox_HandleCreated;
      _textBox.HandleDestroyed += TextBox_HandleDestroyed;
    }

    private void TextBox_HandleCreated(object sender, EventArgs e)
    {
      this.AssignHandle(_textBox.Handle);
    }

    private void TextBox_HandleDestroyed(object sender, EventArgs e)
    {
      this.ReleaseHandle();
    }

    protected override void WndProc(ref Message m)
    {
      // The default processing runs first, so the new size, font or position is already in effect
      // when the rectangle is recomputed.
      base.WndProc(ref m);
      switch (m.Msg)
      {
        case 0x00005:   //WM_SIZE
        case 0x00030:   //WM_SETFONT
        case 0x00046:   //WM_WINDOWPOSCHANGED
          AlignTextMiddle();
          break;
      }
    }

    internal void AlignTextMiddle()
    {
      if (_textBox == null)
        return;

      Rectangle bounds = WindowHelper.GetWindowRectangle(_textBox.Handle);

      // The returned value packs both margins: the low word is the left margin and the high word
      // is the right margin.
      int margins = NativeMethods.SendMessage(_textBox.Handle, 0x000D4, 0, 0);
      int textLeftMargin = NativeMethods.LoWord(margins);
      int textRightMargin = NativeMethods.HiWord(margins);

      int textHeight = _textBox.PreferredHeight;
      if (_textBox.BorderStyle == BorderStyle.None)
      {
        // A borderless box gets the border height added on both sides, so its text rectangle is as
        // tall as a bordered one.
        textHeight += SystemInformation.BorderSize.Height * 2;
      }

      // This is the space left above the text. For example, with bounds 30 high and a text height
      // of 20, y is 5, so the rectangle spans Top 5 to Bottom 25.
      float y = (bounds.Bottom - bounds.Top - textHeight) / 2.0f;
      NativeMethods.RECT rc = default(NativeMethods.RECT);
      rc.Left = textLeftMargin;
      rc.Right = bounds.Right - bounds.Left - textRightMargin;
      rc.Top = (int)y;
      rc.Bottom = rc.Top + textHeight;
      NativeMethods.SendMessage(_textBox.Handle, (int)0x00B4, 0, ref rc);
    }

    public void Dispose()
    {
      if (_disposed)
        return;

      // The handle is released before the events are unhooked and the reference is cleared. The
      // _disposed flag makes any later call do nothing.
      this.ReleaseHandle();

      if (_textBox != null)
      {
        _textBox.HandleCreated -= TextBox_HandleCreated;
        _textBox.HandleDestroyed -= TextBox_HandleDestroyed;
        _textBox = null;
      }

      _disposed = true;
    }
  }
}
