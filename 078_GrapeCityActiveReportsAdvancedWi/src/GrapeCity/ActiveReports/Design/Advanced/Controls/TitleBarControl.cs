/*
 * Draws a custom title bar for the designer window: a caption label, minimize, maximize and close
 * buttons, and a quick-access group with undo, redo, new, open and save buttons. MainForm supplies
 * the window that the window buttons and the new, open and save buttons act on. ReportDesigner
 * supplies the undo manager and the report; their change events keep undo and redo enabled and
 * decide whether the reports library tab is shown. The click handlers use both objects without
 * null checks, so assign them before the bar is used.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Advanced.Win;
using GrapeCity.ActiveReports.Advanced.Win.Controls;
using GrapeCity.ActiveReports.Advanced.Win.Internal;
using GrapeCity.ActiveReports.Advanced.Win.Resources;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
    using NotSelectableButton = GrapeCity.ActiveReports.Advanced.Win.Controls.NotSelectableButton;
	internal class TitleBarControl : UserControl, IColorScheme
	{
		/// <summary>
		/// The newer key is passed first and the legacy key second; when neither is set, the flag
		/// defaults to false, so the library tab stays hidden.
		/// </summary>
		private const string ShowReportsLibraryKey = "Designer.Controls.ShowReportsLibrary";
		private const string LegacyShowReportsLibraryKey = "ShowReportsLibrary";

		/// <summary>
		/// These glyph strings become the maximize button's text, and UpdateMaximizeIcon picks one
		/// of them from the window state.
		/// </summary>
		private const string normalIcon = "\xF031";
		private const string maximizeIcon = "\xF032";

		/// <summary>
		/// When the bar answers WM_NCHITTEST with HTTRANSPARENT, Windows passes the hit test to the
		/// window beneath it in the same thread. Child buttons are separate windows, so they still
		/// get their own clicks.
		/// </summary>
		private const int WM_NCHITTEST = 0x84;
		private const int HTTRANSPARENT = -1;

		private Designer _reportDesigner;

		/// <summary>
		/// These callbacks are set by the owner, and the bar never assigns them. Because they are
		/// invoked with ?., leaving one unset just skips that step.
		/// </summary>
		public Action HideLibraryTab;
		public Action ShowLibraryTab;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public override string Text
		{
			get { return titleBarLabel.Text; }
			set { titleBarLabel.Text = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Designer ReportDesigner
		{
			get { return _reportDesigner; }
			// A null value clears the field and returns before any event is subscribed. A non-null
			// value is hooked up first and then refreshed once, so the buttons and library tab
			// match the new report right away.
			set
			{
				_reportDesigner = value;
				if (_reportDesigner == null)
					return;
				_reportDesigner.ReportChanged += (_, __) => EnablingRibbonButtons();
				// Every layout change refreshes undo and redo. Only a Datasource or Undefined
				// change runs the library check again.
				_reportDesigner.LayoutChanged += (_, args) =>
				{
					EnablingRibbonButtons();
					if (args.Type == LayoutChangeType.Datasource || args.Type == LayoutChangeType.Undefined)
					{
						ManageReportLibraryVisibility();
					}
				};
				EnablingRibbonButtons();
				ManageReportLibraryVisibility();
			}
		}

		/// <summary>
		/// The tab is hidden for a SectionReport, or whenever the config flag is false, whatever
		/// type the report is. It is shown only for other report types with the flag set. This
		/// assumes _reportDesigner is not null.
		/// </summary>
		private void ManageReportLibraryVisibility()
		{
			if (_reportDesigner.Report is SectionReport || !Globals.GetConfigFlag(ShowReportsLibraryKey, LegacyShowReportsLibraryKey, false))
			{
				HideLibraryTab?.Invoke();
				return;
			}

			ShowLibraryTab?.Invoke();
		}

		public Button SaveButton
		{
			get { return saveBtn; }
		}

		/// <summary>
		/// Only the inner panel's colour is read or written here. SetColor changes both the panel
		/// and the control itself.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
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

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color ForegroundColor
		{
			// This property can only be set. It colours the caption and the three window buttons
			// but not the quick-access buttons.
			set
			{
				titleBarLabel.ForeColor = value;
				closeBtn.ForeColor = value;
				minimizeBtn.ForeColor = value;
				maximizeBtn.ForeColor = value;
			}
		}

		public NotSelectableButton CloseButton
		{
			get { return closeBtn; }
		}

		#region MainForm
		private DesignerForm mainForm;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal DesignerForm MainForm
		{
			get { return mainForm; }
			// Subscribing to MaximizeChanged keeps the maximize glyph and its tooltip correct when
			// the window state changes through something other than this button.
			set
			{
				mainForm = value;
				if (mainForm == null)
					return;
				mainForm.MaximizeChanged += UpdateMaximizeIcon;
			}
		}
		#endregion

		public TitleBarControl()
		{
			InitializeComponent();
			// This must run after InitializeComponent, because that method creates the
			// quick-access buttons and loads their images from resources.
			ScaleToCurrentDpi();
			InitToolTips();
		}

		#region Controls actions
		private void closeBtn_Click(object sender, EventArgs e)
		{
			MainForm?.Close();
		}
		#endregion

		private void ScaleToCurrentDpi()
		{
			// Each image is replaced by a copy scaled for the current DPI, using the image's own
			// size as the base.
			undoBtn.Image = (Image)DpiScaling.ScaleToCurrentDpi(undoBtn.Image, undoBtn.Image.Size);
			redoBtn.Image = (Image)DpiScaling.ScaleToCurrentDpi(redoBtn.Image, redoBtn.Image.Size);
			newBtn.Image = (Image)DpiScaling.ScaleToCurrentDpi(newBtn.Image, newBtn.Image.Size);
			openBtn.Image = (Image)DpiScaling.ScaleToCurrentDpi(openBtn.Image, openBtn.Image.Size);
			saveBtn.Image = (Image)DpiScaling.ScaleToCurrentDpi(saveBtn.Image, saveBtn.Image.Size);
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

		/// <summary>
		/// Clicking toggles between maximized and restored. Any state other than Maximized,
		/// including Minimized, leads to Maximize. The icon is then updated directly as well.
		/// </summary>
		private void maximizeBtn_Click(object sender, EventArgs e)
		{
			if (MainForm.WindowState == FormWindowState.Maximized)
			{
				MainForm.Restore();
			}
			else
			{
				MainForm.Maximize();
			}
			UpdateMaximizeIcon();
		}

		private void UpdateMaximizeIcon()
		{
			// When the window is maximized, the button shows maximizeIcon and its tooltip says
			// Restore. Otherwise it shows normalIcon and the tooltip says Maximize.
			maximizeBtn.Text = MainForm.WindowState == FormWindowState.Maximized ? maximizeIcon : normalIcon;
			toolTip.SetToolTip(maximizeBtn,
				MainForm.WindowState == FormWindowState.Maximized ? AdvancedResources.Restore : AdvancedResources.Maximize);
		}

		private void minimizeBtn_Click(object sender, EventArgs e)
		{
			MainForm.WindowState = FormWindowState.Minimized;
		}

		/// <summary>
		/// A click on the caption does the same as the maximize button.
		/// </summary>
		private void titleBarLabel_Click(object sender, EventArgs e)
		{
			maximizeBtn_Click(sender, e);
		}

		#region QAT

		private void OnSaveReport(object sender, EventArgs e)
		{
			MainForm.PerformSaveReport();
		}

		private void OnOpenReport(object sender, EventArgs e)
		{
			MainForm.PerformOpenReport();
		}

		private void OnNewReport(object sender, EventArgs e)
		{
			MainForm.PerformNewReport();
		}

		/// <summary>
		/// This shows or hides all five quick-access buttons but leaves their Enabled state alone.
		/// Undo and redo keep the state set by EnablingRibbonButtons.
		/// </summary>
		public void EnableQat(bool enable)
		{
			undoBtn.Visible = enable;
			redoBtn.Visible = enable;
			saveBtn.Visible = enable;
			openBtn.Visible = enable;
			newBtn.Visible = enable;
		}

		/// <summary>
		/// Undo is enabled only when UndoCount is above zero, and redo only when RedoCount is above
		/// zero. For example, right after a single undo, UndoCount 0 and RedoCount 1 leave undo
		/// disabled and redo enabled.
		/// </summary>
		private void EnablingRibbonButtons()
		{
			undoBtn.Enabled = _reportDesigner.UndoManager.UndoCount > 0;
			redoBtn.Enabled = _reportDesigner.UndoManager.RedoCount > 0;
		}

		private void undoBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.UndoManager.Undo();
		}

		private void redoBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.UndoManager.Redo();
		}

		#endregion

		/// <summary>
		/// Both colours are set so that no strip of the control's own background shows around the
		/// panel.
		/// </summary>
		public void SetColor(Color color)
		{
			mainPanel.BackColor = color;
			this.BackColor = color;
		}

		#region Window proc
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == WM_NCHITTEST)
			{
				// The message is answered here and returns early, so the base window procedure
				// never handles it.
				m.Result = (IntPtr)HTTRANSPARENT;
				return;
			}

			base.WndProc(ref m);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TitleBarControl));
			toolTip = new System.Windows.Forms.ToolTip(this.components);
			mainPanel = new GrapeCity.ActiveReports.Advanced.Win.Internal.DesignHostPanel();
			leftPanel = new GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel(toolTip);
			titleBarLabel = new GrapeCity.ActiveReports.Advanced.Win.Controls.TitleBarLabelControl();
			minimizeBtn = new GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton();
			maximizeBtn = new GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton();
			closeBtn = new GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton();
			saveBtn = new GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton();
			openBtn = new GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton();
			newBtn = new GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton();
			redoBtn = new GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton();
			undoBtn = new GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton();
			sysMenuPanel = new GrapeCity.ActiveReports.Advanced.Win.Internal.DesignHostPanel();
			mainPanel.SuspendLayout();
			leftPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.mainPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(166)))), ((int)(((byte)(154)))));
			this.mainPanel.Controls.Add(this.titleBarLabel);
			this.mainPanel.Controls.Add(this.minimizeBtn);
			this.mainPanel.Controls.Add(this.maximizeBtn);
			this.mainPanel.Controls.Add(this.closeBtn);
			this.mainPanel.Controls.Add(this.leftPanel);
			this.mainPanel.Controls.Add(this.sysMenuPanel);
			resources.ApplyResources(this.mainPanel, "mainPanel");
			this.mainPanel.Name = "mainPanel";
			// 
			// titleBarLabel
			// 
			resources.ApplyResources(this.titleBarLabel, "titleBarLabel");
			this.titleBarLabel.BackColor = System.Drawing.Color.Transparent;
			this.titleBarLabel.Name = "titleBarLabel";
			// 
			// minimizeBtn
			// 
			resources.ApplyResources(this.minimizeBtn, "minimizeBtn");
			this.minimizeBtn.FlatAppearance.BorderSize = 0;
			this.minimizeBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.minimizeBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.minimizeBtn.Name = "minimizeBtn";
			this.minimizeBtn.UseVisualStyleBackColor = true;
			this.minimizeBtn.Click += new System.EventHandler(this.minimizeBtn_Click);
			// 
			// maximizeBtn
			// 
			resources.ApplyResources(this.maximizeBtn, "maximizeBtn");
			this.maximizeBtn.FlatAppearance.BorderSize = 0;
			this.maximizeBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.maximizeBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.maximizeBtn.Name = "maximizeBtn";
			this.maximizeBtn.UseVisualStyleBackColor = true;
			this.maximizeBtn.Click += new System.EventHandler(this.maximizeBtn_Click);
			// 
			// closeBtn
			// 
			resources.ApplyResources(this.closeBtn, "closeBtn");
			this.closeBtn.FlatAppearance.BorderSize = 0;
			this.closeBtn.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(89)))), ((int)(((byte)(101)))));
			this.closeBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(17)))), ((int)(((byte)(35)))));
			this.closeBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.closeBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.closeBtn.Name = "closeBtn";
			this.closeBtn.UseVisualStyleBackColor = true;
			this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
			// 
			// leftPanel
			// 
			this.leftPanel.Controls.Add(this.saveBtn);
			this.leftPanel.Controls.Add(this.openBtn);
			this.leftPanel.Controls.Add(this.newBtn);
			this.leftPanel.Controls.Add(this.redoBtn);
			this.leftPanel.Controls.Add(this.undoBtn);
			resources.ApplyResources(this.leftPanel, "leftPanel");
			this.leftPanel.Name = "leftPanel";
			// 
			// saveBtn
			// 
			this.saveBtn.FlatAppearance.BorderSize = 0;
			resources.ApplyResources(this.saveBtn, "saveBtn");
			this.saveBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.saveBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.saveBtn.Name = "saveBtn";
			this.saveBtn.UseVisualStyleBackColor = true;
			this.saveBtn.Click += new System.EventHandler(this.OnSaveReport);
			// 
			// openBtn
			// 
			this.openBtn.FlatAppearance.BorderSize = 0;
			resources.ApplyResources(this.openBtn, "openBtn");
			this.openBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.openBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.openBtn.Name = "openBtn";
			this.openBtn.UseVisualStyleBackColor = true;
			this.openBtn.Click += new System.EventHandler(this.OnOpenReport);
			// 
			// newBtn
			// 
			this.newBtn.FlatAppearance.BorderSize = 0;
			resources.ApplyResources(this.newBtn, "newBtn");
			this.newBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.newBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.newBtn.Name = "newBtn";
			this.newBtn.UseVisualStyleBackColor = true;
			this.newBtn.Click += new System.EventHandler(this.OnNewReport);
			// 
			// redoBtn
			// 
			this.redoBtn.FlatAppearance.BorderSize = 0;
			resources.ApplyResources(this.redoBtn, "redoBtn");
			this.redoBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.redoBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.redoBtn.Name = "redoBtn";
			this.redoBtn.UseVisualStyleBackColor = true;
			this.redoBtn.Click += new System.EventHandler(this.redoBtn_Click);
			// 
			// undoBtn
			// 
			this.undoBtn.FlatAppearance.BorderSize = 0;
			resources.ApplyResources(this.undoBtn, "undoBtn");
			this.undoBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.undoBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.undoBtn.Name = "undoBtn";
			this.undoBtn.UseVisualStyleBackColor = true;
			this.undoBtn.Click += new System.EventHandler(this.undoBtn_Click);
			// 
			// sysMenuPanel
			// 
			resources.ApplyResources(this.sysMenuPanel, "sysMenuPanel");
			this.sysMenuPanel.Name = "sysMenuPanel";
			// 
			// TitleBar
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(166)))), ((int)(((byte)(154)))));
			this.Controls.Add(this.mainPanel);
			this.Name = "TitleBar";
			this.mainPanel.ResumeLayout(false);
			this.leftPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private System.ComponentModel.IContainer components;
		private GrapeCity.ActiveReports.Advanced.Win.Internal.DesignHostPanel mainPanel;
		private GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel leftPanel;
		private GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton closeBtn;
		private GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton saveBtn;
		private GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton redoBtn;
		private GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton undoBtn;
		private GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton minimizeBtn;
		private GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton maximizeBtn;
		private System.Windows.Forms.ToolTip toolTip;
		private GrapeCity.ActiveReports.Advanced.Win.Internal.DesignHostPanel sysMenuPanel;
		private GrapeCity.ActiveReports.Advanced.Win.Controls.TitleBarLabelControl titleBarLabel;
		private GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton openBtn;
		private GrapeCity.ActiveReports.Advanced.Win.Internal.NotSelectableButton newBtn;
	}
}
