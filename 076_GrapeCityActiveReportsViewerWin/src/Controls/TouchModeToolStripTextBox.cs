/*
 * Provides a tool strip text box whose single-line text is vertically centred by a
 * TextBoxNativeWindowListener. The listener is created in the constructor and disposed once, when
 * the item is disposed.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
  internal sealed class TouchModeToolStripTextBox : ToolStripTextBox
  {
    private TextBoxNativeWindowListener _textBoxListener;
    private bool _disposed = false;

    public TouchModeToolStripTextBox()
      : base()
    {
      // Multiline with WordWrap turned off keeps the text on one line while still letting the
      // listener set the text rectangle.
      this.TextBox.Multiline = true;
      this.TextBox.WordWrap = false;
      _textBoxListener = new TextBoxNativeWindowListener(this.TextBox);
      this.Font = DefaultFontFactory.ApplicationDefaultFont;
    }

    protected override void Dispose(bool disposing)
    {
      // The _disposed flag makes later calls return early, so the listener and the base class are
      // disposed only once.
      if (_disposed)
        return;

      if (disposing && _textBoxListener != null)
      {
        _textBoxListener.Dispose();
        _textBoxListener = null;
      }
      base.Dispose(disposing);
      _disposed = true;
    }
  }
}
