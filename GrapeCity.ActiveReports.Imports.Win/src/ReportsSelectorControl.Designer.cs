namespace GrapeCity.ActiveReports.Imports.Win
{
	partial class ReportsSelectorControl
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
			this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
			this._tbSelectedFile = new System.Windows.Forms.TextBox();
			this._btnOpenFile = new System.Windows.Forms.Button();
			this._selectList = new System.Windows.Forms.ListView();
			this.tableLayoutPanel4.SuspendLayout();
			this.SuspendLayout();
			// 
			// tableLayoutPanel4
			// 
			this.tableLayoutPanel4.ColumnCount = 2;
			this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel4.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 33F));
			this.tableLayoutPanel4.Controls.Add(this._tbSelectedFile, 0, 0);
			this.tableLayoutPanel4.Controls.Add(this._btnOpenFile, 1, 0);
			this.tableLayoutPanel4.Controls.Add(this._selectList, 0, 1);
			this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel4.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel4.Name = "tableLayoutPanel4";
			this.tableLayoutPanel4.Padding = new System.Windows.Forms.Padding(16, 16, 16, 8);
			this.tableLayoutPanel4.RowCount = 2;
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 32F));
			this.tableLayoutPanel4.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel4.Size = new System.Drawing.Size(517, 379);
			this.tableLayoutPanel4.TabIndex = 4;
			// 
			// _tbSelectedFile
			// 
			this._tbSelectedFile.Dock = System.Windows.Forms.DockStyle.Fill;
			this._tbSelectedFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F);
			this._tbSelectedFile.Location = new System.Drawing.Point(19, 19);
			this._tbSelectedFile.Name = "_tbSelectedFile";
			this._tbSelectedFile.Size = new System.Drawing.Size(446, 23);
			this._tbSelectedFile.TabIndex = 0;
			this._tbSelectedFile.TextChanged += new System.EventHandler(this.OnSelectedFileTextChanged);
			// 
			// _btnOpenFile
			// 
			this._btnOpenFile.Dock = System.Windows.Forms.DockStyle.Fill;
			this._btnOpenFile.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this._btnOpenFile.Location = new System.Drawing.Point(471, 18);
			this._btnOpenFile.Margin = new System.Windows.Forms.Padding(3, 2, 3, 7);
			this._btnOpenFile.Name = "_btnOpenFile";
			this._btnOpenFile.Size = new System.Drawing.Size(27, 23);
			this._btnOpenFile.TabIndex = 1;
			this._btnOpenFile.Text = "...";
			this._btnOpenFile.UseVisualStyleBackColor = true;
			this._btnOpenFile.Click += new System.EventHandler(this._btnOpenFile_Click);
			// 
			// _selectList
			// 
			this._selectList.CheckBoxes = true;
			this.tableLayoutPanel4.SetColumnSpan(this._selectList, 2);
			this._selectList.Dock = System.Windows.Forms.DockStyle.Fill;
			this._selectList.Location = new System.Drawing.Point(19, 51);
			this._selectList.MultiSelect = false;
			this._selectList.Name = "_selectList";
			this._selectList.Size = new System.Drawing.Size(479, 317);
			this._selectList.TabIndex = 2;
			this._selectList.UseCompatibleStateImageBehavior = false;
			this._selectList.View = System.Windows.Forms.View.List;
			this._selectList.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this._selectList_ItemChecked);
			// 
			// ReportsSelectorControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel4);
			this.Margin = new System.Windows.Forms.Padding(2);
			this.Name = "ReportsSelectorControl";
			this.Size = new System.Drawing.Size(517, 379);
			this.tableLayoutPanel4.ResumeLayout(false);
			this.tableLayoutPanel4.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
		private System.Windows.Forms.TextBox _tbSelectedFile;
		private System.Windows.Forms.Button _btnOpenFile;
		private System.Windows.Forms.ListView _selectList;
	}
}
