/*
 * A drop-down that holds a GridSizeEditor and raises the editor's selection or cancellation as its
 * own event. After the handlers run, it closes itself with a close reason that matches the event.
 * SetMode stores the theme and turns the drop shadow on or off. In Modern mode, the window is
 * created with the default parameters, and non-client paint messages get DWM corner and frame
 * settings. In other modes, a class drop shadow is added when Aero is reported off.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win.Views;
 
namespace GrapeCity.ActiveReports.Viewer.Win.Controls
{
	internal sealed class MultiPageDropdown : ToolStripDropDown
	{
		private const int CS_DROPSHADOW = 0x20000;
		private const int WM_NCPAINT = 0x85;
		private const int DWMWA_WINDOW_CORNER_PREFERENCE = 33;
 
		private readonly GridSizeEditor _editor;
		public event EventHandler<GridSizeEventArgs> GridSizeSelected;
		public event EventHandler<EventArgs> GridSizeCancelled;
		private GrapeCity.Viewer.Common.Model.UITheme _mode = GrapeCity.Viewer.Common.Model.UITheme.Modern;
		public MultiPageDropdown()
		{
			DropShadowEnabled = false;
 
			_editor = new GridSizeEditor(ModernColors.Secondary);
			_editor.GridSizeSelected += delegate (object s, GridSizeEventArgs e) { InvokeGridSizeSelected(e); };
			_editor.GridSizeSelectionCancelled += delegate (object s, EventArgs e) { InvokeGridSizeCancelled(e); };
 
			Items.Add(new ToolStripControlHost(_editor));
		}
 
		public void SetMode(GrapeCity.Viewer.Common.Model.UITheme a)
		{
			_mode = a;
			if (a == GrapeCity.Viewer.Common.Model.UITheme.Modern)
			{
				DropShadowEnabled = false;
			}
			else
			{
				DropShadowEnabled = true;
			}
		}
 
		public int CellSize
		{
			get { return _editor.CellSize; }
			set { _editor.CellSize = value; }
		}
 
		public int CellSpacing
		{
			get { return _editor.CellSpacing; }
			set { _editor.CellSpacing = value; }
		}
 
		private void InvokeGridSizeCancelled(EventArgs e)
		{
			if (GridSizeCancelled != null)
			{
				GridSizeCancelled(this, e);
			}
 
			// Handlers run while the drop-down is still open; CloseCalled marks a cancel, and
			// ItemClicked marks a selection.
			Close(ToolStripDropDownCloseReason.CloseCalled);
		}
 
		private void InvokeGridSizeSelected(GridSizeEventArgs e)
		{
			if (GridSizeSelected != null)
			{
				GridSizeSelected(this, e);
			}
 
			Close(ToolStripDropDownCloseReason.ItemClicked);
		}
 
		protected override void OnOpening(CancelEventArgs e)
		{
			base.OnOpening(e);
 
			var renderer = Renderer as ToolStripProfessionalRenderer;
			if (renderer != null)
			{
				// The editor's background is copied from the professional renderer's color table
				// on every opening; other renderers leave the editor's color unchanged.
				_editor.BackColor = renderer.ColorTable.ToolStripDropDownBackground;
			}
		}
 
		protected override CreateParams CreateParams
		{
			get
			{
				if (_mode == GrapeCity.Viewer.Common.Model.UITheme.Modern)
				{
					return base.CreateParams;
				}
				// The Aero check is stored here for WndProc to read later.
				m_aeroEnabled = WinUtils.CheckAeroEnabled();
				CreateParams cp = base.CreateParams;
				if (!m_aeroEnabled)
				{
					// The class-style shadow is used only when Aero is off.
					cp.ClassStyle |= CS_DROPSHADOW;
				}
				return cp;
			}
		}
		/// <summary>
		/// Only CreateParams sets this, and only when the mode is not Modern; WndProc reads it when
		/// handling WM_NCPAINT.
		/// </summary>
		private bool m_aeroEnabled; // variables for box shadow
 
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			if (_mode == GrapeCity.Viewer.Common.Model.UITheme.Modern)
			{
				switch (m.Msg)
				{
					case WM_NCPAINT:
						if (m_aeroEnabled)
						{
							var v = 3;
							// The value is passed by reference along with its size of 4 bytes, the
							// size of an int.
							WinUtils.DwmSetWindowAttribute(Handle, DWMWA_WINDOW_CORNER_PREFERENCE, ref v,
									  4);
							WinUtils.MARGINS margins = new WinUtils.MARGINS()
							{
								bottomHeight = 2,
								leftWidth = 2,
								rightWidth = 2,
								topHeight = 2
							};
							// The DWM frame is extended 2 pixels into the client area on each
							// side.
							WinUtils.DwmExtendFrameIntoClientArea(Handle, ref margins);
						}
						break;
				}
			}
			// Base processing still runs for every message, including WM_NCPAINT after the DWM
			// calls.
			base.WndProc(ref m);
		}
	}
}
