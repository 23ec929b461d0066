/*
 * A toolbar text box whose inner TextBox is vertically centred by a TextBoxNativeWindowListener,
 * which is disposed with it.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal sealed class TouchModeToolStripTextBox : ToolStripTextBox
	{
		private TextBoxNativeWindowListener _textBoxListener;
		private bool _disposed;

		public TouchModeToolStripTextBox()
		{
			// EM_SETRECT formatting rectangles take effect only on multiline edit controls, and
			// turning off WordWrap keeps the text on one line.
			TextBox.Multiline = true;
			TextBox.WordWrap = false;
			_textBoxListener = new TextBoxNativeWindowListener(TextBox);
			Font = DefaultFontFactory.ApplicationDefaultFont;
		}

		protected override void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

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
