/*
 * Hosts the designer's bottom bar: select and pan mouse-mode toggles, grid mode and grid settings
 * drop-downs, the zoom panel, and a corner grip that resizes the main form by dragging.
 * ReportDesigner must be assigned before the popups and toggles work. Its setter builds the grid
 * popups and subscribes to designer events that keep the popups and toggle states in sync.
 * MainForm supplies the window that the grip resizes and whose maximized state hides the grip. The
 * control answers hit tests as transparent, so its bare surface passes mouse input to the window
 * beneath.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Advanced.Win.Internal;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Advanced;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
	internal partial class StatusBarControl : UserControl
	{
		private DesignerForm _mainForm;
		/// <summary>
		/// Gets or sets the DesignerForm.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal DesignerForm MainForm
		{
			get { return _mainForm; }
			set
			{
				_mainForm = value;
				if (_mainForm != null)
				{
					// Keeps the grip's visibility in step with the form's window state through
					// MainForm_Resize.
					_mainForm.Resize += MainForm_Resize;
				}
			}
		}

		private FlatDesigner _reportDesigner;

		/// <summary>
		/// Gets or sets the FlatDesigner.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FlatDesigner ReportDesigner
		{
			get { return _reportDesigner; }
			set
			{
				_reportDesigner = value;
				if (_reportDesigner != null)
				{
					// The popups need the designer, so they are created only here. UpdateSettings
					// relies on this setter having run.
					_gridSettingsPanel = new GridSettingsPanel(_reportDesigner);
					gridSettingsBtn.PopUpPanel = _gridSettingsPanel;

					_gridModePopup = new GridModeSettingsPopup(_reportDesigner);
					gridBtn.PopUpPanel = _gridModePopup;

					zoomStatusBarPanel.ReportDesigner = _reportDesigner;
					_reportDesigner.LayoutChanged += (_, args) =>
					{
						// Only selection or draw-tool layout changes resync the grid popups; other
						// layout change types are ignored.
						if (args.Type == LayoutChangeType.ActiveSelection || args.Type == LayoutChangeType.DrawTool)
						{
							UpdateSettings();
						}
					};

					_reportDesigner.StatusChanged += (_, args) =>
					{
						// Any designer status change rereads the select and pan states.
						UpdateMouseModeButtonsStates();
					};
				}
			}
		}
		private GridSettingsPanel _gridSettingsPanel;
		private GridModeSettingsPopup _gridModePopup;

		public StatusBarControl()
		{
			InitializeComponent();
			// The images loaded by InitializeComponent are rescaled to the current DPI, so this
			// call must follow it.
			ScaleToCurrentDpi();
			InitTooltips();
		}

		private void MainForm_Resize(object sender, EventArgs e)
		{
			if (MainForm.WindowState == FormWindowState.Maximized)
			{
				resizeCorner.Visible = false;
			}
			else
			{
				resizeCorner.Visible = true;
			}
		}

		private void ScaleToCurrentDpi()
		{
			panModeBtn.ActiveImage = DpiScaling.ScaleToCurrentDpi(panModeBtn.ActiveImage, panModeBtn.ActiveImage.Size);
			panModeBtn.InActiveImage = DpiScaling.ScaleToCurrentDpi(panModeBtn.InActiveImage, panModeBtn.InActiveImage.Size);
			selectModeBtn.ActiveImage = DpiScaling.ScaleToCurrentDpi(selectModeBtn.ActiveImage, selectModeBtn.ActiveImage.Size);
			selectModeBtn.InActiveImage = DpiScaling.ScaleToCurrentDpi(selectModeBtn.InActiveImage, selectModeBtn.InActiveImage.Size);
			resizeBtn.Image = DpiScaling.ScaleToCurrentDpi(resizeBtn.Image, resizeBtn.Image.Size);
			gridBtn.Image = DpiScaling.ScaleToCurrentDpi(gridBtn.Image, gridBtn.Image.Size);
			gridSettingsBtn.Image = DpiScaling.ScaleToCurrentDpi(gridSettingsBtn.Image, gridSettingsBtn.Image.Size);
			zoomStatusBarPanel.ScaleToCurrentDpi();
		}

		private void InitTooltips()
		{
			toolTip.SetToolTip(gridBtn, Resources.AdvancedResources.GridMode);
			toolTip.SetToolTip(gridSettingsBtn, Resources.AdvancedResources.GridSettings);
			toolTip.SetToolTip(resizeCorner, Resources.AdvancedResources.Resize);
		}

		private void UpdateSettings()
		{
			_gridSettingsPanel.UpdateGridSpacingVisibility();
			_gridModePopup.Sync();
		}

		private void UpdateMouseModeButtonsStates()
		{
			// The states are read back from the designer rather than toggled locally, so the
			// buttons show the mode the designer reports.
			selectModeBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.MouseModeSelect);
			panModeBtn.Active = _reportDesigner.QueryActionChecked(DesignerAction.MouseModePan);
		}

		private void selectModeBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(DesignerAction.MouseModeSelect);
			UpdateMouseModeButtonsStates();
		}

		private void panModeBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(DesignerAction.MouseModePan);
			UpdateMouseModeButtonsStates();
		}

		#region Resize corner 
		private bool _resizing;
		private Point _offset;

		private void resizeCorner_MouseDown(object sender, MouseEventArgs e)
		{
			_resizing = true;
			// Remembers where inside the grip the drag started, in grip coordinates.
			_offset = new Point(e.X, e.Y);

			// Capture keeps MouseMove events coming while the pointer leaves the grip during a
			// fast drag.
			resizeCorner.Capture = true;
		}
		private void resizeCorner_MouseMove(object sender, MouseEventArgs e)
		{
			if (_resizing == true)
			{
				// Grows the form by how far the pointer has moved from the start point inside the
				// grip. With offset (5,5) and a move at (15,8), the form gains 10 in width and 3
				// in height. Update repaints right away so the form follows the drag.
				MainForm.Width += e.X - _offset.X;
				MainForm.Height += e.Y - _offset.Y;
				MainForm.Update();
			}
		}
		private void resizeCorner_MouseUp(object sender, MouseEventArgs e)
		{
			_resizing = false;
			resizeCorner.Capture = false;
		}
		#endregion

		protected override void WndProc(ref Message m)
		{
			if (m.Msg == 0x84) // WM_NCHITTEST message came
			{
				// HTTRANSPARENT makes Windows send the mouse input to the window underneath, so
				// clicks on the bar's own surface pass through. Child controls hit-test their own
				// windows.
				m.Result = new IntPtr(-1); // HTTRANSPARENT
			}
			else
			{
				base.WndProc(ref m);
			}
		}
	}
}
