/*
 * Keeps the edit box of a zoom combo box vertically centred and repaints the strip around it in
 * the combo's back colour. The combo creates a NativeWindow listener that attaches to the combo's
 * window whenever its handle is created and releases it when the handle is destroyed. On attach,
 * the listener finds the child edit window and records how far below the combo's top it sits. On
 * each size or position-changing message it moves the edit window to the middle using that offset,
 * and after each paint it fills the edit area. Disposing the combo disposes the listener, which
 * detaches and unsubscribes from both handle events.
 */
using System;
using System.Drawing;
using System.Runtime.Versioning;
using System.Security;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Behaviors;

namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	[SupportedOSPlatform("windows")]
	internal class TouchModeZoomComboBox : ZoomComboBox
	{
		/// <summary>
		/// Owned by this combo and set to null in Dispose, so the listener is disposed at most
		/// once.
		/// </summary>
		private ComboBoxNativeWindowListener _childComboBox;
		private bool _disposed;

		public TouchModeZoomComboBox()
		{
			this._childComboBox = new ComboBoxNativeWindowListener(this);
			Font = DefaultFontFactory.ApplicationDefaultFont;
		}

		[SecuritySafeCritical]
		protected override void Dispose(bool disposing)
		{
			// The _disposed guard makes repeated Dispose calls no-ops, including the call into the
			// base class.
			if (_disposed)
			{
				return;
			}
			if (disposing && _childComboBox != null)
			{
				_childComboBox.Dispose();
			}
			_childComboBox = null;
			base.Dispose(disposing);
			_disposed = true;
		}

		[SecuritySafeCritical]
		private class ComboBoxNativeWindowListener : NativeWindow, IDisposable
		{
			private const int WM_SIZE = 0x0005;
			private const int WM_PAINT = 0x000F;
			private const int WM_WINDOWPOSCHANGING = 0x0046;

			private ComboBox _comboBox;
			private IntPtr _childEditHandle;
			/// <summary>
			/// Gap in pixels between the top of the combo and the top of the edit window. It is
			/// measured once per handle creation and reused as both the top and bottom margin.
			/// </summary>
			private int _childEditVerticalOffset;
			private bool _disposed;

			public ComboBoxNativeWindowListener(ComboBox comboBox)
			{
				_comboBox = comboBox;
				comboBox.HandleCreated += OnHandleCreated;
				comboBox.HandleDestroyed += OnHandleDestroyed;
			}

			void OnHandleCreated(object sender, EventArgs e)
			{
				if (_comboBox == null)
				{
					return;
				}
				// Subclasses the combo's window, so WndProc below sees its messages until
				// ReleaseHandle runs.
				AssignHandle(_comboBox.Handle);

				_childEditHandle = NativeMethods.GetWindow(_comboBox.Handle, NativeMethods.GW_CHILD);
				if (_childEditHandle == IntPtr.Zero)
				{
					return;
				}
				// Measured here, before any WM_SIZE realignment has moved the edit window.
				_childEditVerticalOffset = GetEditVerticalOffset();
			}

			void OnHandleDestroyed(object sender, EventArgs e)
			{
				ReleaseHandle();
			}

			protected override void WndProc(ref Message m)
			{
				// The base handler runs first, so the native combo has already sized or painted
				// before the edit is moved or its background is filled over.
				base.WndProc(ref m);
				switch (m.Msg)
				{
					case WM_SIZE:
					case WM_WINDOWPOSCHANGING:
						AlignEditWindowMiddle();
						break;
					case WM_PAINT:
						DrawEditAreaBackground();
						break;
				}
			}

			private Rectangle GetComboWindowRectangle()
			{
				return WindowHelper.GetWindowRectangle(_comboBox.Handle);
			}

			private Rectangle GetEditWindowRectangle()
			{
				return WindowHelper.GetWindowRectangle(_childEditHandle);
			}

			private int GetEditVerticalOffset()
			{
				var comboBounds = GetComboWindowRectangle();
				var editBounds = GetEditWindowRectangle();
				// Clamped at zero, so an edit window that sits above the combo's top gives an
				// offset of 0, not a negative margin.
				return Math.Max(0, editBounds.Top - comboBounds.Top);
			}

			private Rectangle GetEditAreaRectangle()
			{
				var parentBounds = GetComboWindowRectangle();
				var editBounds = GetEditWindowRectangle();

				int x = editBounds.Left - parentBounds.Left;
				int y = _childEditVerticalOffset;

				int width = editBounds.Width;
				// Example: a combo 40 high with an offset of 3 gives an area from y=3 that is 34
				// high.
				int height = parentBounds.Height - _childEditVerticalOffset * 2;
				return new Rectangle(x, y, width, height);
			}

			private void AlignEditWindowMiddle()
			{
				if (_comboBox == null)
				{
					return;
				}
				if (_childEditHandle == IntPtr.Zero)
				{
					return;
				}
				var comboBounds = GetComboWindowRectangle();
				var editBounds = GetEditWindowRectangle();

				var width = editBounds.Width;
				var height = _comboBox.PreferredHeight - _childEditVerticalOffset * 2;
				var x = editBounds.Left - comboBounds.Left;
				// Example: PreferredHeight 30 and offset 3 give height 24; in a combo 40 high, y =
				// (40 - 24) / 2 = 8.
				var y = (comboBounds.Height - height) / 2;
				NativeMethods.MoveWindow(_childEditHandle, x, y, width, height, true);
			}

			private void DrawEditAreaBackground()
			{
				if (_comboBox == null || _childEditHandle == IntPtr.Zero)
				{
					return;
				}
				using (var g = Graphics.FromHwnd(_comboBox.Handle))
				using (var brush = new SolidBrush(_comboBox.Enabled ? _comboBox.BackColor : SystemColors.Control))
				{
					g.FillRectangle(brush, GetEditAreaRectangle());
				}
			}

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
