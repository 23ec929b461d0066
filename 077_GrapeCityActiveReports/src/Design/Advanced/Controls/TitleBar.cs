/*
 * A custom title bar for the designer window. It shows the title text, minimize, maximize and
 * close buttons, and five quick-access buttons: undo, redo, new, open and save. Window and file
 * clicks go to MainForm, a DesignerForm, and undo and redo go to the ReportDesigner's UndoManager.
 * Assigning ReportDesigner subscribes to its report and layout events, which keep the undo and
 * redo enabled state and the report library tab visibility current. Most handlers use MainForm or
 * ReportDesigner without a null check, so both must be assigned before the buttons are clicked.
 */
using GrapeCity.ActiveReports.Design.Resources;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	internal partial class TitleBar : UserControl, Viewer.Win.Controls.IColorScheme
	{
		/// <summary>
		/// Setting name read through DesignSettings.GetConfigFlag with a default of false, so the
		/// library stays hidden unless the setting is present and true.
		/// </summary>
		private const string ShowReportsLibraryKey = "ShowReportsLibrary";
		/// <summary>
		/// Glyph assigned to maximizeBtn.Text by UpdateMaximizeIcon while the form is not
		/// maximized.
		/// </summary>
		private const string normalIcon = "\uf031";
		/// <summary>
		/// Glyph assigned to maximizeBtn.Text by UpdateMaximizeIcon while the form is maximized.
		/// </summary>
		private const string maximizeIcon = "\uf032";
		private Designer _reportDesigner;
		/// <summary>
		/// Callbacks run by ManageReportLibraryVisibility; either may be left null, because both
		/// are invoked with ?.Invoke.
		/// </summary>
		public System.Action HideLibraryTab;
		public System.Action ShowLibraryTab;

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			// The title text lives only in titleBarLabel, which centers it and truncates it with
			// an ellipsis when it is too wide.
			get { return titleBarLabel.Text; }
			set { titleBarLabel.Text = value; }
		}

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public Designer ReportDesigner
		{
			get => _reportDesigner;
			// Assigning null only clears the field; any other value subscribes to its events and
			// then syncs the buttons and library visibility at once.
			set
			{
				_reportDesigner = value;
				if (_reportDesigner == null)
					return;
				_reportDesigner.ReportChanged += (a, b) =>
				{
					EnablingRibbonButtons();
				};
				_reportDesigner.LayoutChanged += (a, b) =>
				{
					EnablingRibbonButtons();
					// Library visibility is re-evaluated only when a report is loaded or cleared,
					// while button states refresh on every layout change.
					if (b.Type == LayoutChangeType.ReportLoad || b.Type == LayoutChangeType.ReportClear)
					{
						ManageReportLibraryVisibility();
					}
				};
				EnablingRibbonButtons();
				ManageReportLibraryVisibility();
			}
		}

		private void ManageReportLibraryVisibility()
		{
			// A SectionReport always hides the library tab, and so does a missing or false
			// setting.
			if (_reportDesigner.Report is SectionReport || !ActiveReports.Design.Win.Internal.DesignSettings.GetConfigFlag(ShowReportsLibraryKey, false))
			{
				HideLibraryTab?.Invoke();
				return;
			}

			ShowLibraryTab?.Invoke();
		}

		public Button SaveButton { get { return this.saveBtn; } }

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public Color BackgroundColor
		{
			get
			{
				return mainPanel.BackColor;
			}
			set
			{
				mainPanel.BackColor = value;
			}
		}
		/// <summary>
		/// Set-only: the color goes to the title label and the three window buttons, not to the
		/// quick-access buttons.
		/// </summary>
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public Color ForegroundColor
		{
			set
			{
				titleBarLabel.ForeColor = value;
				closeBtn.ForeColor = value;
				minimizeBtn.ForeColor = value;
				maximizeBtn.ForeColor = value;
			}
		}
		public NotSelectableButton CloseButton { get { return this.closeBtn; } }

		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		internal DesignerForm MainForm
		{
			get => mainForm;
			// Subscribing to MaximizeChanged keeps the maximize glyph and tooltip in step when the
			// window state changes outside this control.
			set
			{
				mainForm = value;
				if (mainForm == null)
					return;
				mainForm.MaximizeChanged += UpdateMaximizeIcon;
			}
		}

		private DesignerForm mainForm;

		public TitleBar()
		{
			// InitializeComponent must run first, because it loads the button images from
			// resources that ScaleToCurrentDpi reads.
			InitializeComponent();
			ScaleToCurrentDpi();
			InitToolTips();
		}

		private void closeBtn_Click(object a, EventArgs b)
		{
			MainForm?.Close();
		}

		private void ScaleToCurrentDpi()
		{
			// Each image is replaced by a copy scaled from its own size, so all five buttons must
			// have an image at this point.
			undoBtn.Image = (Image)Win.Internal.DpiScaler.ScaleToCurrentDpi(undoBtn.Image, undoBtn.Image.Size);
			redoBtn.Image = (Image)Win.Internal.DpiScaler.ScaleToCurrentDpi(redoBtn.Image, redoBtn.Image.Size);
			newBtn.Image = (Image)Win.Internal.DpiScaler.ScaleToCurrentDpi(newBtn.Image, newBtn.Image.Size);
			openBtn.Image = (Image)Win.Internal.DpiScaler.ScaleToCurrentDpi(openBtn.Image, openBtn.Image.Size);
			saveBtn.Image = (Image)Win.Internal.DpiScaler.ScaleToCurrentDpi(saveBtn.Image, saveBtn.Image.Size);
		}

		private void InitToolTips()
		{
			toolTip.SetToolTip(closeBtn, AdvancedResources.Exit);
			toolTip.SetToolTip(maximizeBtn, AdvancedResources.Maximize);
			toolTip.SetToolTip(minimizeBtn, AdvancedResources.Minimize);
			toolTip.SetToolTip(undoBtn, AdvancedResources.Undo);
			toolTip.SetToolTip(redoBtn, AdvancedResources.Redo);
			toolTip.SetToolTip(saveBtn, AdvancedResources.SaveToolTip);
			toolTip.SetToolTip(openBtn, AdvancedResources.Open);
			toolTip.SetToolTip(newBtn, AdvancedResources.New);
		}

		private void maximizeBtn_Click(object a, EventArgs b)
		{
			// Toggles between maximized and restored, then refreshes the glyph immediately rather
			// than waiting on MaximizeChanged.
			if (MainForm.WindowState == FormWindowState.Maximized)
				MainForm.Restore();
			else
				MainForm.Maximize();
			UpdateMaximizeIcon();
		}

		private void UpdateMaximizeIcon()
		{
			maximizeBtn.Text = MainForm.WindowState == FormWindowState.Maximized ? maximizeIcon : normalIcon;
			toolTip.SetToolTip(maximizeBtn, (MainForm.WindowState == FormWindowState.Maximized) ? AdvancedResources.Restore : AdvancedResources.Maximize);
		}

		private void minimizeBtn_Click(object a, EventArgs b)
		{
			MainForm.WindowState = FormWindowState.Minimized;
		}


		private void titleBarLabel_Click(object a, EventArgs b)
		{
			// Reuses the maximize handler, so it toggles maximize or restore and updates the icon.
			maximizeBtn_Click(a, b);
		}

		private void OnSaveReport(object a, EventArgs b)
		{
			MainForm.PerformSaveReport();
		}

		private void OnOpenReport(object a, EventArgs b)
		{
			MainForm.PerformOpenReport();
		}

		private void OnNewReport(object a, EventArgs b)
		{
			MainForm.PerformNewReport();
		}

		/// <summary>
		/// Changes Visible, not Enabled, on all five quick-access buttons; the undo and redo
		/// enabled state is still driven by EnablingRibbonButtons.
		/// </summary>
		public void EnableQat(bool isVisible)
		{
			undoBtn.Visible = isVisible;
			redoBtn.Visible = isVisible;
			saveBtn.Visible = isVisible;
			openBtn.Visible = isVisible;
			newBtn.Visible = isVisible;
		}

		private void EnablingRibbonButtons()
		{
			// Undo is enabled only while the undo count is above zero, and redo the same; for
			// example, after one undo with nothing left, undo is disabled and redo is enabled.
			undoBtn.Enabled = _reportDesigner.UndoManager.UndoCount > 0;
			redoBtn.Enabled = _reportDesigner.UndoManager.RedoCount > 0;
		}

		private void undoBtn_Click(object a, EventArgs b)
		{
			_reportDesigner.UndoManager.Undo();
		}

		private void redoBtn_Click(object a, EventArgs b)
		{
			_reportDesigner.UndoManager.Redo();
		}

		public void SetColor(Color color)
		{
			// Unlike BackgroundColor, this also colors the control itself, so no strip of another
			// color shows around mainPanel.
			this.mainPanel.BackColor = color;
			this.BackColor = color;
		}

		protected override void WndProc(ref Message m)
		{
			// 0x84 is the Win32 WM_NCHITTEST message; answering -1 (HTTRANSPARENT) passes the
			// mouse hit test to the window underneath instead of this control.
			if (m.Msg == 0x84)
			{
				m.Result = (IntPtr)(-1);
				return;
			}
			base.WndProc(ref m);
		}
	}
}
