using System.Windows.Forms;
using GrapeCity.ActiveReports.Advanced.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    using ResizeGrip = GrapeCity.ActiveReports.Design.Advanced.Controls.PassThroughPictureBox;
	partial class StatusBarControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		System.ComponentModel.IContainer components = null;
		private DesignHostPanel mainPanel;
		private Button resizeBtn;
		private ResizeGrip resizeCorner;
		private DropDownButton gridBtn;
		private DropDownButton gridSettingsBtn;
		private ZoomStatusBarControl zoomStatusBarPanel;
		private ToolTip toolTip;
		private ToggleImageButton selectModeBtn;
		private ToggleImageButton panModeBtn;
		private Panel toolModePanel;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatusBarControl));
			this.mainPanel = new GrapeCity.ActiveReports.Advanced.Win.Internal.DesignHostPanel();
			this.toolModePanel = new System.Windows.Forms.Panel();
			this.panModeBtn = new GrapeCity.ActiveReports.Advanced.Win.Internal.ToggleImageButton();
			this.selectModeBtn = new GrapeCity.ActiveReports.Advanced.Win.Internal.ToggleImageButton();
			this.resizeBtn = new System.Windows.Forms.Button();
			this.gridBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(false, 3, 0);
			this.gridSettingsBtn = new GrapeCity.ActiveReports.Viewer.Win.Controls.DropDownButton(false, 3, 0);
			this.zoomStatusBarPanel = new GrapeCity.ActiveReports.Advanced.Win.Controls.ZoomStatusBarControl();
			this.resizeCorner = new ResizeGrip();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.mainPanel.SuspendLayout();
			this.toolModePanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.resizeCorner)).BeginInit();
			this.SuspendLayout();
			// 
			// mainPanel
			// 
			this.mainPanel.BackColor = System.Drawing.Color.FromArgb(38, 45, 64);
			this.mainPanel.Controls.Add(this.toolModePanel);
			this.mainPanel.Controls.Add(this.resizeBtn);
			this.mainPanel.Controls.Add(this.gridBtn);
			this.mainPanel.Controls.Add(this.gridSettingsBtn);
			this.mainPanel.Controls.Add(this.zoomStatusBarPanel);
			this.mainPanel.Controls.Add(this.resizeCorner);
			resources.ApplyResources(this.mainPanel, "mainPanel");
			this.mainPanel.Name = "mainPanel";
			// 
			// toolModePanel
			// 
			this.toolModePanel.Controls.Add(this.panModeBtn);
			this.toolModePanel.Controls.Add(this.selectModeBtn);
			resources.ApplyResources(this.toolModePanel, "toolModePanel");
			this.toolModePanel.Name = "toolModePanel";
			// 
			// panModeBtn
			// 
			this.panModeBtn.Active = false;
			this.panModeBtn.blockClick = true;
			this.panModeBtn.ActiveColor = System.Drawing.Color.Empty;
			this.panModeBtn.ActiveFontColor = System.Drawing.Color.Empty;
			this.panModeBtn.ActiveImage = ((System.Drawing.Image)(resources.GetObject("panModeBtn.ActiveImage")));
			this.panModeBtn.ActiveText = null;
			resources.ApplyResources(this.panModeBtn, "panModeBtn");
			this.panModeBtn.FlatAppearance.BorderSize = 0;
			this.panModeBtn.HoverColor = System.Drawing.Color.Empty;
			this.panModeBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.panModeBtn.InActiveImage = ((System.Drawing.Image)(resources.GetObject("panModeBtn.InActiveImage")));
			this.panModeBtn.InActiveText = null;
			this.panModeBtn.IsTextShown = false;
			this.panModeBtn.Name = "panModeBtn";
			this.panModeBtn.NonActiveColor = System.Drawing.Color.Empty;
			this.panModeBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			this.toolTip.SetToolTip(this.panModeBtn, resources.GetString("panModeBtn.ToolTip"));
			this.panModeBtn.UseVisualStyleBackColor = true;
			this.panModeBtn.Click += new System.EventHandler(this.panModeBtn_Click);
			// 
			// selectModeBtn
			// 
			this.selectModeBtn.Active = false;
			this.selectModeBtn.blockClick = true;
			this.selectModeBtn.ActiveColor = System.Drawing.Color.Empty;
			this.selectModeBtn.ActiveFontColor = System.Drawing.Color.Empty;
			this.selectModeBtn.ActiveImage = ((System.Drawing.Image)(resources.GetObject("selectModeBtn.ActiveImage")));
			this.selectModeBtn.ActiveText = null;
			resources.ApplyResources(this.selectModeBtn, "selectModeBtn");
			this.selectModeBtn.FlatAppearance.BorderSize = 0;
			this.selectModeBtn.HoverColor = System.Drawing.Color.Empty;
			this.selectModeBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.selectModeBtn.InActiveImage = ((System.Drawing.Image)(resources.GetObject("selectModeBtn.InActiveImage")));
			this.selectModeBtn.InActiveText = null;
			this.selectModeBtn.IsTextShown = false;
			this.selectModeBtn.Name = "selectModeBtn";
			this.selectModeBtn.NonActiveColor = System.Drawing.Color.Empty;
			this.selectModeBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			this.toolTip.SetToolTip(this.selectModeBtn, resources.GetString("selectModeBtn.ToolTip"));
			this.selectModeBtn.UseVisualStyleBackColor = true;
			this.selectModeBtn.Click += new System.EventHandler(this.selectModeBtn_Click);
			// 
			// resizeBtn
			// 
			this.resizeBtn.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
			resources.ApplyResources(this.resizeBtn, "resizeBtn");
			this.resizeBtn.FlatAppearance.BorderSize = 0;
			this.resizeBtn.Name = "resizeBtn";
			this.resizeBtn.UseVisualStyleBackColor = true;
			// 
			// gridBtn
			// 
			resources.ApplyResources(this.gridBtn, "gridBtn");
			this.gridBtn.FlatAppearance.BorderSize = 0;
			this.gridBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.gridBtn.Image = global::GrapeCity.ActiveReports.Advanced.Win.Resources.AdvancedResources.grid_small;
			this.gridBtn.Name = "gridBtn";
			this.gridBtn.UseVisualStyleBackColor = true;
			this.gridBtn.ShowArrow = false;
			this.gridBtn.HoverColor = System.Drawing.Color.FromArgb(45, 54, 76);
			// 
			// gridSettingsBtn
			// 
			resources.ApplyResources(this.gridSettingsBtn, "gridSettingsBtn");
			this.gridSettingsBtn.FlatAppearance.BorderSize = 0;
			this.gridSettingsBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.gridSettingsBtn.Image = global::GrapeCity.ActiveReports.Advanced.Win.Resources.AdvancedResources.magnet_small;
			this.gridSettingsBtn.Name = "gridSettingsBtn";
			this.gridSettingsBtn.UseVisualStyleBackColor = true;
			this.gridSettingsBtn.ShowArrow = false;
			this.gridSettingsBtn.HoverColor = System.Drawing.Color.FromArgb(45, 54, 76);
			// 
			// zoomStatusBarPanel
			// 
			this.zoomStatusBarPanel.BackColor = System.Drawing.Color.FromArgb(38, 45, 64);
			resources.ApplyResources(this.zoomStatusBarPanel, "zoomStatusBarPanel");
			this.zoomStatusBarPanel.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.zoomStatusBarPanel.Name = "zoomStatusBarPanel";
			this.zoomStatusBarPanel.ReportDesigner = null;
			// 
			// resizeCorner
			// 
			resources.ApplyResources(this.resizeCorner, "resizeCorner");
			this.resizeCorner.Cursor = System.Windows.Forms.Cursors.SizeNWSE;
			this.resizeCorner.Name = "resizeCorner";
			this.resizeCorner.TabStop = false;
			this.resizeCorner.MouseDown += new System.Windows.Forms.MouseEventHandler(this.resizeCorner_MouseDown);
			this.resizeCorner.MouseMove += new System.Windows.Forms.MouseEventHandler(this.resizeCorner_MouseMove);
			this.resizeCorner.MouseUp += new System.Windows.Forms.MouseEventHandler(this.resizeCorner_MouseUp);
			// 
			// StatusBarControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.mainPanel);
			this.Name = "StatusBar";
			this.mainPanel.ResumeLayout(false);
			this.toolModePanel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.resizeCorner)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion Component Designer generated code 
	}
}
