/*
 * Keeps a TextBox's text vertically centred by watching its native window messages. The
 * constructor hooks the box's handle events, so the listener attaches to each new handle and
 * detaches when that handle is destroyed. After each size, font or position change,
 * AlignTextMiddle recomputes the edit control's formatting rectangle.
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
		private bool _disposed;

		/// <summary>
		/// The listener attaches only from HandleCreated, so it must be built before the text box's
		/// handle exists.
		/// </summary>
		public TextBoxNativeWindowListener(TextBox textBox)
		{
			_textBox = textBox;
			_textBox.HandleCreated += TextBox_HandleCreated;
			_textBox.HandleDestroyed += TextBox_HandleDestroyed;
		}

		private void TextBox_HandleCreated(object sender, EventArgs e)
		{
			AssignHandle(_textBox.Handle);
		}

		private void TextBox_HandleDestroyed(object sender, EventArgs e)
		{
			ReleaseHandle();
		}

		protected override void WndProc(ref Message m)
		{
			const int WM_WINDOWPOSCHANGING = 0x0046;
			// The base call runs first so the edit control has applied the new size or font before
			// the rectangle is recomputed.
			base.WndProc(ref m);

			int msg = m.Msg;

			if ((msg == NativeMethods.WM_SIZE ||
				msg == NativeMethods.WM_SETFONT ||
				msg == WM_WINDOWPOSCHANGING))
			{
				AlignTextMiddle();
			}
		}

		internal void AlignTextMiddle()
		{
			if (_textBox == null)
				return;

			Rectangle windowRect = WindowHelper.GetWindowRectangle(_textBox.Handle);
			// The low word of the result is the left margin and the high word is the right margin.
			int lResult = NativeMethods.SendMessage(_textBox.Handle, NativeMethods.EM_GETMARGINS, 0, 0);
			int nLeftMargin = NativeMethods.LoWord(lResult);
			int nRightMargin = NativeMethods.HiWord(lResult);

			int height = _textBox.PreferredHeight;
			if (_textBox.BorderStyle == BorderStyle.None)
			{
				height += SystemInformation.BorderSize.Height * 2;
			}

			// Example: a 40-pixel-tall window with a preferred height of 24 gives extra 8, so the
			// text rectangle spans 8 to 32.
			float extra = (windowRect.Bottom - windowRect.Top - height) / 2.0f;

			NativeMethods.RECT rc;
			rc.Left = nLeftMargin;
			rc.Right = windowRect.Right - windowRect.Left - nRightMargin;
			rc.Top = (int)extra;
			rc.Bottom = rc.Top + height;

			// EM_SETRECTNP changes the formatting rectangle without repainting the control.
			NativeMethods.SendMessage(_textBox.Handle, NativeMethods.EM_SETRECTNP, 0, ref rc);
		}
		/// <summary>
		/// Repeat calls do nothing; unhooking the events drops the listener's hold on the text box.
		/// </summary>
		public void Dispose()
		{
			if (_disposed)
			{
				return;
			}

			ReleaseHandle();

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
