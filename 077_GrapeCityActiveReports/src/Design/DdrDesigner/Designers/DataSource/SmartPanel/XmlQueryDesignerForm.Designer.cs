namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	partial class XmlQueryDesignerForm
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

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(XmlQueryDesignerForm));
			tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			groupBox1 = new System.Windows.Forms.GroupBox();
			lblSelectedValuePath = new System.Windows.Forms.Label();
			groupBox2 = new System.Windows.Forms.GroupBox();
			treeView = new System.Windows.Forms.TreeView();
			panel1 = new System.Windows.Forms.Panel();
			okButton = new System.Windows.Forms.Button();
			cancelButton = new System.Windows.Forms.Button();
			tableLayoutPanel1.SuspendLayout();
			groupBox1.SuspendLayout();
			groupBox2.SuspendLayout();
			panel1.SuspendLayout();
			SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
			tableLayoutPanel1.Controls.Add(groupBox1, 0, 1);
			tableLayoutPanel1.Controls.Add(groupBox2, 0, 0);
			tableLayoutPanel1.Controls.Add(panel1, 0, 2);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// groupBox1
			// 
			groupBox1.Controls.Add(lblSelectedValuePath);
			resources.ApplyResources(groupBox1, "groupBox1");
			groupBox1.Name = "groupBox1";
			groupBox1.TabStop = false;
			// 
			// lblSelectedValuePath
			// 
			lblSelectedValuePath.AutoEllipsis = true;
			lblSelectedValuePath.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(lblSelectedValuePath, "lblSelectedValuePath");
			lblSelectedValuePath.ForeColor = System.Drawing.Color.Black;
			lblSelectedValuePath.Name = "lblSelectedValuePath";
			// 
			// groupBox2
			// 
			groupBox2.Controls.Add(treeView);
			resources.ApplyResources(groupBox2, "groupBox2");
			groupBox2.Name = "groupBox2";
			groupBox2.TabStop = false;
			// 
			// treeView
			// 
			resources.ApplyResources(treeView, "treeView");
			treeView.Name = "treeView";
			treeView.BeforeCollapse += treeView_BeforeCollapse;
			treeView.BeforeExpand += treeView_BeforeExpand;
			treeView.AfterSelect += treeView_AfterSelect;
			treeView.NodeMouseDoubleClick += treeView_NodeMouseDoubleClick;
			treeView.MouseDown += treeView_MouseDown;
			// 
			// panel1
			// 
			panel1.Controls.Add(okButton);
			panel1.Controls.Add(cancelButton);
			resources.ApplyResources(panel1, "panel1");
			panel1.Name = "panel1";
			// 
			// okButton
			// 
			resources.ApplyResources(okButton, "okButton");
			okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			okButton.Name = "okButton";
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += okButton_Click;
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			cancelButton.Click += cancelButton_Click;
			// 
			// XmlQueryDesignerForm
			// 
			resources.ApplyResources(this, "$this");
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			CancelButton = cancelButton;
			Controls.Add(this.tableLayoutPanel1);
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "XmlQueryDesignerForm";
			tableLayoutPanel1.ResumeLayout(false);
			groupBox1.ResumeLayout(false);
			groupBox2.ResumeLayout(false);
			panel1.ResumeLayout(false);
			ResumeLayout(false);

		}

		#endregion
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label lblSelectedValuePath;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TreeView treeView;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
	}
}
