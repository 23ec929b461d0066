namespace GrapeCity.ActiveReports.Design.Controls
{
	partial class FlatScriptToolStrip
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
			if (disposing)
			{
				if (components != null)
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
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlatScriptToolStrip));
			toolTip = new System.Windows.Forms.ToolTip(components);
			mainPanel = new Win.Controls.TooltipPanel(toolTip);
			pictureBox1 = new System.Windows.Forms.PictureBox();
			pictureBox2 = new System.Windows.Forms.PictureBox();
			separator3 = new System.Windows.Forms.PictureBox();
			objectLabel = new System.Windows.Forms.Label();
			eventLabel = new System.Windows.Forms.Label();
			redoBtn = new Viewer.Win.Controls.HoverButton();
			undoBtn = new Viewer.Win.Controls.HoverButton();
			eventAdvCmb = new AdvancedCombobox();
			objectAdvCmb = new AdvancedCombobox();
			pasteBtn = new Viewer.Win.Controls.HoverButton();
			cutBtn = new Viewer.Win.Controls.HoverButton();
			copyBtn = new Viewer.Win.Controls.HoverButton();
			previewBtn = new Viewer.Win.Controls.HoverButton();
			backBtn = new Viewer.Win.Controls.HoverButton();
			pictureBox3 = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)pictureBox1).BeginInit();
			((System.ComponentModel.ISupportInitialize)pictureBox2).BeginInit();
			((System.ComponentModel.ISupportInitialize)separator3).BeginInit();
			((System.ComponentModel.ISupportInitialize)pictureBox3).BeginInit();
			SuspendLayout();
			// 
			// mainPanel
			// 
			mainPanel.Controls.Add(eventAdvCmb);
			mainPanel.Controls.Add(eventLabel);
			mainPanel.Controls.Add(objectAdvCmb);
			mainPanel.Controls.Add(objectLabel);
			mainPanel.Controls.Add(separator3);
			mainPanel.Controls.Add(pasteBtn);
			mainPanel.Controls.Add(cutBtn);
			mainPanel.Controls.Add(copyBtn);
			mainPanel.Controls.Add(pictureBox3);
			mainPanel.Controls.Add(redoBtn);
			mainPanel.Controls.Add(undoBtn);
			mainPanel.Controls.Add(pictureBox2);
			mainPanel.Controls.Add(previewBtn);
			mainPanel.Controls.Add(pictureBox1);
			mainPanel.Controls.Add(backBtn);
			resources.ApplyResources(mainPanel, "mainPanel");
			mainPanel.Name = "mainPanel";
			// 
			// eventAdvCmb
			// 
			resources.ApplyResources(eventAdvCmb, "eventAdvCmb");
			eventAdvCmb.HoverItemBackColor = System.Drawing.Color.FromArgb(216, 216, 216);
			eventAdvCmb.ListMaxHeight = 330;
			eventAdvCmb.ListWidth = 125;
			eventAdvCmb.Name = "eventAdvCmb";
			eventAdvCmb.SelectedIndex = -1;
			eventAdvCmb.SelectedItem = null;
			eventAdvCmb.SelectedItemBackColor = System.Drawing.Color.FromArgb(175, 175, 175);
			// 
			// eventLabel
			// 
			eventLabel.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			resources.ApplyResources(eventLabel, "eventLabel");
			eventLabel.Name = "eventLabel";
			// 
			// objectAdvCmb
			// 
			resources.ApplyResources(objectAdvCmb, "objectAdvCmb");
			objectAdvCmb.HoverItemBackColor = System.Drawing.Color.FromArgb(216, 216, 216);
			objectAdvCmb.ListMaxHeight = 330;
			objectAdvCmb.ListWidth = 125;
			objectAdvCmb.Name = "objectAdvCmb";
			objectAdvCmb.SelectedIndex = -1;
			objectAdvCmb.SelectedItem = null;
			objectAdvCmb.SelectedItemBackColor = System.Drawing.Color.FromArgb(175, 175, 175);
			// 
			// objectLabel
			// 
			objectLabel.BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			resources.ApplyResources(objectLabel, "objectLabel");
			objectLabel.Name = "objectLabel";
			// 
			// separator3
			// 
			resources.ApplyResources(separator3, "separator3");
			separator3.Name = "separator3";
			separator3.TabStop = false;
			// 
			// pasteBtn
			// 
			pasteBtn.Active = false;
			pasteBtn.ActiveColor = System.Drawing.Color.Empty;
			pasteBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(pasteBtn, "pasteBtn");
			pasteBtn.FlatAppearance.BorderSize = 0;
			pasteBtn.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
			pasteBtn.HoverFontColor = System.Drawing.Color.Empty;
			pasteBtn.IsTextShown = false;
			pasteBtn.Name = "pasteBtn";
			pasteBtn.NonActiveColor = System.Drawing.Color.Empty;
			pasteBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			pasteBtn.UseVisualStyleBackColor = true;
			pasteBtn.Click += pasteBtn_Click;
			// 
			// cutBtn
			// 
			cutBtn.Active = false;
			cutBtn.ActiveColor = System.Drawing.Color.Empty;
			cutBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(cutBtn, "cutBtn");
			cutBtn.FlatAppearance.BorderSize = 0;
			cutBtn.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
			cutBtn.HoverFontColor = System.Drawing.Color.Empty;
			cutBtn.IsTextShown = false;
			cutBtn.Name = "cutBtn";
			cutBtn.NonActiveColor = System.Drawing.Color.Empty;
			cutBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			cutBtn.UseVisualStyleBackColor = true;
			cutBtn.Click += cutBtn_Click;
			// 
			// copyBtn
			// 
			copyBtn.Active = false;
			copyBtn.ActiveColor = System.Drawing.Color.Empty;
			copyBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(copyBtn, "copyBtn");
			copyBtn.FlatAppearance.BorderSize = 0;
			copyBtn.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
			copyBtn.HoverFontColor = System.Drawing.Color.Empty;
			copyBtn.IsTextShown = false;
			copyBtn.Name = "copyBtn";
			copyBtn.NonActiveColor = System.Drawing.Color.Empty;
			copyBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			copyBtn.UseVisualStyleBackColor = true;
			copyBtn.Click += copyBtn_Click;
			// 
			// pictureBox3
			// 
			resources.ApplyResources(pictureBox3, "pictureBox3");
			pictureBox3.Name = "pictureBox3";
			pictureBox3.TabStop = false;
			// 
			// redoBtn
			// 
			redoBtn.Active = false;
			redoBtn.ActiveColor = System.Drawing.Color.Empty;
			redoBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(redoBtn, "redoBtn");
			redoBtn.FlatAppearance.BorderSize = 0;
			redoBtn.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
			redoBtn.HoverFontColor = System.Drawing.Color.Empty;
			redoBtn.IsTextShown = false;
			redoBtn.Name = "redoBtn";
			redoBtn.NonActiveColor = System.Drawing.Color.Empty;
			redoBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			redoBtn.UseVisualStyleBackColor = true;
			redoBtn.Click += redoButton_Click;
			// 
			// undoBtn
			// 
			undoBtn.Active = false;
			undoBtn.ActiveColor = System.Drawing.Color.Empty;
			undoBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(undoBtn, "undoBtn");
			undoBtn.FlatAppearance.BorderSize = 0;
			undoBtn.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
			undoBtn.HoverFontColor = System.Drawing.Color.Empty;
			undoBtn.IsTextShown = false;
			undoBtn.Name = "undoBtn";
			undoBtn.NonActiveColor = System.Drawing.Color.Empty;
			undoBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			undoBtn.UseVisualStyleBackColor = true;
			undoBtn.Click += undoButton_Click;
			// 
			// pictureBox2
			// 
			resources.ApplyResources(pictureBox2, "pictureBox2");
			pictureBox2.Name = "pictureBox2";
			pictureBox2.TabStop = false;
			// 
			// previewBtn
			// 
			previewBtn.Active = false;
			previewBtn.ActiveColor = System.Drawing.Color.Empty;
			previewBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(previewBtn, "previewBtn");
			previewBtn.FlatAppearance.BorderSize = 0;
			previewBtn.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
			previewBtn.HoverFontColor = System.Drawing.Color.Empty;
			previewBtn.IsTextShown = false;
			previewBtn.Name = "previewBtn";
			previewBtn.NonActiveColor = System.Drawing.Color.Empty;
			previewBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			previewBtn.UseVisualStyleBackColor = true;
			previewBtn.Click += previewBtn_Click;
			// 
			// pictureBox1
			// 
			resources.ApplyResources(pictureBox1, "pictureBox1");
			pictureBox1.Name = "pictureBox1";
			pictureBox1.TabStop = false;
			// 
			// backBtn
			// 
			backBtn.Active = false;
			backBtn.ActiveColor = System.Drawing.Color.Empty;
			backBtn.ActiveFontColor = System.Drawing.Color.Empty;
			resources.ApplyResources(backBtn, "backBtn");
			backBtn.FlatAppearance.BorderSize = 0;
			backBtn.HoverColor = System.Drawing.Color.FromArgb(216, 216, 216);
			backBtn.HoverFontColor = System.Drawing.Color.Empty;
			backBtn.IsTextShown = false;
			backBtn.Name = "backBtn";
			backBtn.NonActiveColor = System.Drawing.Color.Empty;
			backBtn.NonActiveFontColor = System.Drawing.Color.Empty;
			backBtn.UseVisualStyleBackColor = false;
			backBtn.Click += backBtn_Click;
			// 
			// FlatScriptToolStrip
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = System.Drawing.Color.FromArgb(241, 241, 241);
			Controls.Add(mainPanel);
			Name = "FlatScriptToolStrip";
			mainPanel.ResumeLayout(false);
			mainPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)separator3).EndInit();
			((System.ComponentModel.ISupportInitialize)pictureBox3).EndInit();
			((System.ComponentModel.ISupportInitialize)pictureBox2).EndInit();
			((System.ComponentModel.ISupportInitialize)pictureBox1).EndInit();
			ResumeLayout(false);
		}
		#endregion

		private Win.Controls.TooltipPanel mainPanel;
		private Viewer.Win.Controls.HoverButton backBtn;
		private Viewer.Win.Controls.HoverButton copyBtn;
		private Viewer.Win.Controls.HoverButton cutBtn;
		private Viewer.Win.Controls.HoverButton pasteBtn;
		private Viewer.Win.Controls.HoverButton previewBtn;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.ToolTip toolTip;
		private AdvancedCombobox objectAdvCmb;
		private AdvancedCombobox eventAdvCmb;
		private System.Windows.Forms.PictureBox separator3;
		private System.Windows.Forms.Label objectLabel;
		private System.Windows.Forms.Label eventLabel;
		private Viewer.Win.Controls.HoverButton undoBtn;
		private Viewer.Win.Controls.HoverButton redoBtn;
		private System.Windows.Forms.PictureBox pictureBox3;
	}
}
