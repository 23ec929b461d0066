using GrapeCity.ActiveReports.Design.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	partial class TitleBar
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TitleBar));
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.mainPanel = new PassThroughPanel();
			this.leftPanel = new GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel(this.toolTip);
			this.titleBarLabel = new TitleBarLabel();
			this.minimizeBtn = new NotSelectableButton();
			this.maximizeBtn = new NotSelectableButton();
			this.closeBtn = new NotSelectableButton();
			this.saveBtn = new NotSelectableButton();
			this.openBtn = new NotSelectableButton();
			this.newBtn = new NotSelectableButton();
			this.redoBtn = new NotSelectableButton();
			this.undoBtn = new NotSelectableButton();
			this.sysMenuPanel = new PassThroughPanel();
			this.mainPanel.SuspendLayout();
			this.leftPanel.SuspendLayout();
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
			resources.ApplyResources(this.saveBtn, "saveBtn");
			this.saveBtn.FlatAppearance.BorderSize = 0;
			this.saveBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.saveBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.saveBtn.Name = "saveBtn";
			this.saveBtn.UseVisualStyleBackColor = true;
			this.saveBtn.Click += new System.EventHandler(this.OnSaveReport);
			//
			// openBtn
			//
			resources.ApplyResources(this.openBtn, "openBtn");
			this.openBtn.FlatAppearance.BorderSize = 0;
			this.openBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.openBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.openBtn.Name = "openBtn";
			this.openBtn.UseVisualStyleBackColor = true;
			this.openBtn.Click += new System.EventHandler(this.OnOpenReport);
			//
			// newBtn
			//
			resources.ApplyResources(this.newBtn, "newBtn");
			this.newBtn.FlatAppearance.BorderSize = 0;
			this.newBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.newBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.newBtn.Name = "newBtn";
			this.newBtn.UseVisualStyleBackColor = true;
			this.newBtn.Click += new System.EventHandler(this.OnNewReport);
			//
			// redoBtn
			//
			resources.ApplyResources(this.redoBtn, "redoBtn");
			this.redoBtn.FlatAppearance.BorderSize = 0;
			this.redoBtn.ForeColor = System.Drawing.Color.WhiteSmoke;
			this.redoBtn.HoverFontColor = System.Drawing.Color.Empty;
			this.redoBtn.Name = "redoBtn";
			this.redoBtn.UseVisualStyleBackColor = true;
			this.redoBtn.Click += new System.EventHandler(this.redoBtn_Click);
			//
			// undoBtn
			//
			resources.ApplyResources(this.undoBtn, "undoBtn");
			this.undoBtn.FlatAppearance.BorderSize = 0;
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

		private PassThroughPanel mainPanel;
		private GrapeCity.ActiveReports.Design.Win.Controls.TooltipPanel leftPanel;
		private NotSelectableButton closeBtn;
		private NotSelectableButton saveBtn;
		private NotSelectableButton redoBtn;
		private NotSelectableButton undoBtn;
		private NotSelectableButton minimizeBtn;
		private NotSelectableButton maximizeBtn;
		private System.Windows.Forms.ToolTip toolTip;
		private PassThroughPanel sysMenuPanel;
		private TitleBarLabel titleBarLabel;
		private NotSelectableButton openBtn;
		private NotSelectableButton newBtn;
	}
}
