/*
 * A zoom combo box for touch mode whose inner edit window is centred vertically and whose edit
 * area is repainted in the back colour. The nested listener attaches to the combo's handle when it
 * is created and finds the first child window. It also records the child's top offset once at that
 * point. On size or position changes it moves the child window to the middle, and after each paint
 * it fills the edit area. The rectangle math in both steps uses the stored offset.
 */
using System;
using System.Drawing;
using System.Security;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal class TouchModeZoomComboBox : ZoomComboBox
	{
		private ComboBoxNativeWindowListener _childComboBox;
		private bool _disposed;

		public TouchModeZoomComboBox()
		{
			// The listener is created before the combo's handle exists, so it sees the first
			// HandleCreated.
			_childComboBox = new ComboBoxNativeWindowListener(this);
			Font = DefaultFontFactory.ApplicationDefaultFont;
		}
		protected override void Dispose(bool disposing)
		{
			if (_disposed)
			{
				return;
			}

			if (disposing && _childComboBox != null)
			{
				_childComboBox.Dispose();
			}

			// The field is cleared even when disposing is false, but only a managed dispose
			// unhooks the listener.
			_childComboBox = null;
			base.Dispose(disposing);
			_disposed = true;
		}

		[SecuritySafeCritical]
		private class ComboBoxNativeWindowListener : NativeWindow, IDisposable
		{
			private ComboBox _comboBox;
			/// <summary>
			/// The first child from GW_CHILD is taken as the edit window; Zero turns off both
			/// alignment and background painting.
			/// </summary>
			private IntPtr _childEditHandle;
			/// <summary>
			/// This is measured once per handle creation and reused by GetEditAreaRectangle and
			/// AlignEditWindowMiddle.
			/// </summary>
			private int _childEditVerticalOffset;
			private bool _disposed;

			public ComboBoxNativeWindowListener(ComboBox comboBox)
			{
				_comboBox = comboBox;
				comboBox.HandleCreated += OnHandleCreated;
				comboBox.HandleDestroyed += OnHandleDestroyed;
			}


			private void OnHandleCreated(object sender, EventArgs e)
			{
				if (_comboBox == null)
					return;

				AssignHandle(_comboBox.Handle);
				_childEditHandle = NativeMethods.GetWindow(_comboBox.Handle, NativeMethods.GW_CHILD);
				if (_childEditHandle == IntPtr.Zero)
					return;
				_childEditVerticalOffset = GetEditVerticalOffset();
			}

			private void OnHandleDestroyed(object sender, EventArgs e)
			{
				ReleaseHandle();
			}

			protected override void WndProc(ref Message m)
			{
				const int WM_PAINT = 0x000F;
				const int WM_WINDOWPOSCHANGING = 0x0046;
				// The base call runs first, so the background fill paints over what the combo has
				// just drawn.
				base.WndProc(ref m);
				switch (m.Msg)
				{
					case NativeMethods.WM_SIZE:
					case WM_WINDOWPOSCHANGING:
						AlignEditWindowMiddle();
						break;

					case WM_PAINT:
						DrawEditAreaBackground();
						break;
				}
			}

			#region helper methods
			private Rectangle GetComboWindowRectangle()
			{
				return WindowHelper.GetWindowRectangle(_comboBox.Handle);
			}
			private Rectangle GetEditWindowRectangle()
			{
				return WindowHelper.GetWindowRectangle(_childEditHandle);
			}
			/// <summary>
			/// Use for calculate background rectangle.
			/// </summary>
			private int GetEditVerticalOffset()
			{
				var comboWindowRectangle = GetComboWindowRectangle();
				var childEditWindowRectangle = GetEditWindowRectangle();
				// Example: the combo top is at 100 and the edit top at 103, giving 3; a negative
				// difference is clamped to 0.
				return Math.Max(0, childEditWindowRectangle.Top - comboWindowRectangle.Top);
			}

			private Rectangle GetEditAreaRectangle()
			{
				var comboWindowRectangle = GetComboWindowRectangle();
				var childEditWindowRectangle = GetEditWindowRectangle();
				var editLeft = childEditWindowRectangle.Left - comboWindowRectangle.Left;
				int editTop = _childEditVerticalOffset;
				var editWidth = childEditWindowRectangle.Width;
				// Example: a combo height of 30 with offset 3 gives an area from y 3 with height
				// 24, in combo-relative coordinates.
				var editHeight = comboWindowRectangle.Height - _childEditVerticalOffset * 2;
				return new Rectangle(editLeft, editTop, editWidth, editHeight);
			}
			#endregion

			#region message handling
			/// <summary>
			/// Align the y position to make the edit area in the vertical middle of this control.
			/// </summary>
			private void AlignEditWindowMiddle()
			{
				if (_comboBox == null)
					return;
				if (_childEditHandle == IntPtr.Zero)
					return;
				var comboWindowRectangle = GetComboWindowRectangle();
				var childEditWindowRectangle = GetEditWindowRectangle();

				int newEditWidth = childEditWindowRectangle.Width;
				// Example: with PreferredHeight 24 and offset 3 the edit height is 18; in a
				// 40-pixel combo, y = (40 - 18) / 2 = 11.
				var newEditHeight = _comboBox.PreferredHeight - _childEditVerticalOffset * 2;
				var x = childEditWindowRectangle.Left - comboWindowRectangle.Left;
				var y = (comboWindowRectangle.Height - newEditHeight) / 2;
				NativeMethods.MoveWindow(_childEditHandle, x, y, newEditWidth, newEditHeight, true);
			}

			/// <summary>
			/// Fills the edit area with the back color of the combo box.
			/// </summary>
			private void DrawEditAreaBackground()
			{
				if (_comboBox == null || _childEditHandle == IntPtr.Zero)
					return;

				using (var hdc = Graphics.FromHwnd(_comboBox.Handle))
				using (var backgroundBrush = new SolidBrush(_comboBox.Enabled ? _comboBox.BackColor : SystemColors.Control))
					hdc.FillRectangle(backgroundBrush, GetEditAreaRectangle());
			}
			#endregion

			/// <summary>
			/// Repeat calls do nothing; the handle is released and both events are unhooked.
			/// </summary>
			public void Dispose()
			{
				if (_disposed)
				{
					return;
				}

				ReleaseHandle();
				if (_comboBox != null)
				{
					_comboBox.HandleCreated -= OnHandleCreated;
					_comboBox.HandleDestroyed -= OnHandleDestroyed;
				}

				_comboBox = null;
				_disposed = true;
			}
		}
	}
}
