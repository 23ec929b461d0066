namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	partial class TreeQueryEditorControl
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
			this.jsonTree = new System.Windows.Forms.TreeView();
			this._messageLabel = new System.Windows.Forms.Label();
			this._waitPanel = new System.Windows.Forms.TableLayoutPanel();
			this._waitPicture = new System.Windows.Forms.PictureBox();
			this._waitPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._waitPicture)).BeginInit();
			this.SuspendLayout();
			// 
			// jsonTree
			// 
			this.jsonTree.Dock = System.Windows.Forms.DockStyle.Fill;
			this.jsonTree.Font = new System.Drawing.Font("Segoe UI", 12F);
			this.jsonTree.Location = new System.Drawing.Point(0, 0);
			this.jsonTree.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
			this.jsonTree.Name = "jsonTree";
			this.jsonTree.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.jsonTree.Size = new System.Drawing.Size(799, 655);
			this.jsonTree.TabIndex = 0;
			this.jsonTree.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.jsonTree_AfterCheck);
			this.jsonTree.BeforeCollapse += new System.Windows.Forms.TreeViewCancelEventHandler(this.jsonTree_BeforeCollapse);
			this.jsonTree.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.jsonTree_BeforeExpand);
			this.jsonTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.jsonTree_AfterSelect);
			this.jsonTree.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.jsonTree_NodeMouseDoubleClick);
			this.jsonTree.MouseDown += new System.Windows.Forms.MouseEventHandler(this.jsonTree_MouseDown);
			// 
			// _messageLabel
			// 
			this._messageLabel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._messageLabel.Font = new System.Drawing.Font("Segoe UI", 12F);
			this._messageLabel.Location = new System.Drawing.Point(3, 327);
			this._messageLabel.Name = "_messageLabel";
			this._messageLabel.Size = new System.Drawing.Size(793, 328);
			this._messageLabel.TabIndex = 1;
			this._messageLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// _waitPanel
			// 
			this._waitPanel.BackColor = System.Drawing.Color.White;
			this._waitPanel.ColumnCount = 1;
			this._waitPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this._waitPanel.Controls.Add(this._messageLabel, 0, 1);
			this._waitPanel.Controls.Add(this._waitPicture, 0, 0);
			this._waitPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this._waitPanel.Location = new System.Drawing.Point(0, 0);
			this._waitPanel.Name = "_waitPanel";
			this._waitPanel.RowCount = 2;
			this._waitPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this._waitPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			this._waitPanel.Size = new System.Drawing.Size(799, 655);
			this._waitPanel.TabIndex = 2;
			// 
			// _waitPicture
			// 
			this._waitPicture.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._waitPicture.Location = new System.Drawing.Point(3, 139);
			this._waitPicture.Name = "_waitPicture";
			this._waitPicture.Size = new System.Drawing.Size(793, 185);
			this._waitPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this._waitPicture.TabIndex = 2;
			this._waitPicture.TabStop = false;
			// 
			// TreeQueryEditorControl
			// 
			this.Controls.Add(this._waitPanel);
			this.Controls.Add(this.jsonTree);
			this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			this.MaximumSize = new System.Drawing.Size(2869, 2431);
			this.MinimumSize = new System.Drawing.Size(100, 100);
			this.Name = "TreeQueryEditorControl";
			this.Size = new System.Drawing.Size(799, 655);
			this._waitPanel.ResumeLayout(false);
			this._waitPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this._waitPicture)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TreeView jsonTree;
		private System.Windows.Forms.PictureBox _waitPicture;
		private System.Windows.Forms.TableLayoutPanel _waitPanel;
		private System.Windows.Forms.Label _messageLabel;
	}
}
