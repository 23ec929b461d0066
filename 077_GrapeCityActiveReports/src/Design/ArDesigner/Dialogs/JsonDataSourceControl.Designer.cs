using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls.JsonDataSourceEditor;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	partial class JsonDataSourceControl
	{
		public ResourceLocator ResourceLocator;
		private readonly JsonDataSourceViewModel _viewModel;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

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

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			jsonPathLabel = new System.Windows.Forms.Label();
			jsonPathTextBox = new System.Windows.Forms.TextBox();
			buttonBuildJsonPath = new System.Windows.Forms.Button();
			connectionStringLabel = new System.Windows.Forms.Label();
			textBoxConnectionString = new System.Windows.Forms.TextBox();
			buttonBuildConnectionString = new System.Windows.Forms.Button();
			tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			labelSourceType = new System.Windows.Forms.Label();
			radioButtonExternal = new System.Windows.Forms.RadioButton();
			radioButtonEmbedded = new System.Windows.Forms.RadioButton();
			tableLayoutPanel1.SuspendLayout();
			SuspendLayout();
			// 
			// jsonPathLabel
			// 
			jsonPathLabel.AutoSize = true;
			tableLayoutPanel1.SetColumnSpan(jsonPathLabel, 3);
			jsonPathLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
			jsonPathLabel.Location = new System.Drawing.Point(8, 206);
			jsonPathLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			jsonPathLabel.Name = "jsonPathLabel";
			jsonPathLabel.Size = new System.Drawing.Size(600, 20);
			jsonPathLabel.TabIndex = 2;
			jsonPathLabel.Text = "Json Path:";
			jsonPathLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// jsonPathTextBox
			// 
			tableLayoutPanel1.SetColumnSpan(jsonPathTextBox, 3);
			jsonPathTextBox.Dock = System.Windows.Forms.DockStyle.Top;
			jsonPathTextBox.Location = new System.Drawing.Point(8, 236);
			jsonPathTextBox.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			jsonPathTextBox.Name = "jsonPathTextBox";
			jsonPathTextBox.Size = new System.Drawing.Size(600, 26);
			jsonPathTextBox.TabIndex = 3;
			// 
			// buttonBuildJsonPath
			// 
			buttonBuildJsonPath.AutoSize = true;
			buttonBuildJsonPath.Dock = System.Windows.Forms.DockStyle.Right;
			buttonBuildJsonPath.Location = new System.Drawing.Point(616, 236);
			buttonBuildJsonPath.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			buttonBuildJsonPath.Name = "buttonBuildJsonPath";
			buttonBuildJsonPath.TabIndex = 5;
			buttonBuildJsonPath.Text = "Build";
			buttonBuildJsonPath.UseVisualStyleBackColor = true;
			buttonBuildJsonPath.Click += buttonBuildJsonPath_Click;
			// 
			// connectionStringLabel
			// 
			connectionStringLabel.AutoSize = true;
			connectionStringLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
			connectionStringLabel.Location = new System.Drawing.Point(8, 100);
			connectionStringLabel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			connectionStringLabel.Name = "connectionStringLabel";
			connectionStringLabel.Size = new System.Drawing.Size(207, 20);
			connectionStringLabel.TabIndex = 6;
			connectionStringLabel.Text = "Connection String :";
			connectionStringLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxConnectionString
			// 
			textBoxConnectionString.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
			   | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			tableLayoutPanel1.SetColumnSpan(textBoxConnectionString, 4);
			textBoxConnectionString.Location = new System.Drawing.Point(8, 130);
			textBoxConnectionString.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			textBoxConnectionString.Multiline = true;
			textBoxConnectionString.Name = "textBoxConnectionString";
			textBoxConnectionString.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			textBoxConnectionString.Size = new System.Drawing.Size(718, 66);
			textBoxConnectionString.TabIndex = 7;
			// 
			// buttonBuildConnectionString
			// 
			buttonBuildConnectionString.AutoSize = true;
			buttonBuildConnectionString.Dock = System.Windows.Forms.DockStyle.Right;
			buttonBuildConnectionString.Location = new System.Drawing.Point(616, 74);
			buttonBuildConnectionString.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			buttonBuildConnectionString.Name = "buttonBuildConnectionString";
			buttonBuildConnectionString.TabIndex = 8;
			buttonBuildConnectionString.Text = "Build";
			buttonBuildConnectionString.UseVisualStyleBackColor = true;
			buttonBuildConnectionString.Click += buttonBuildConnectionString_Click;
			// 
			// tableLayoutPanel1
			// 
			tableLayoutPanel1.ColumnCount = 4;
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			tableLayoutPanel1.Controls.Add(connectionStringLabel, 0, 2);
			tableLayoutPanel1.Controls.Add(buttonBuildConnectionString, 3, 2);
			tableLayoutPanel1.Controls.Add(textBoxConnectionString, 0, 3);
			tableLayoutPanel1.Controls.Add(jsonPathLabel, 0, 4);
			tableLayoutPanel1.Controls.Add(buttonBuildJsonPath, 3, 5);
			tableLayoutPanel1.Controls.Add(jsonPathTextBox, 0, 5);
			tableLayoutPanel1.Controls.Add(labelSourceType, 0, 0);
			tableLayoutPanel1.Controls.Add(radioButtonExternal, 0, 1);
			tableLayoutPanel1.Controls.Add(radioButtonEmbedded, 1, 1);
			tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
			tableLayoutPanel1.RowCount = 6;
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
			tableLayoutPanel1.Size = new System.Drawing.Size(734, 292);
			tableLayoutPanel1.TabIndex = 0;
			// 
			// labelSourceType
			// 
			labelSourceType.AutoSize = true;
			labelSourceType.Dock = System.Windows.Forms.DockStyle.Bottom;
			labelSourceType.Location = new System.Drawing.Point(8, 10);
			labelSourceType.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			labelSourceType.Name = "labelSourceType";
			labelSourceType.Size = new System.Drawing.Size(207, 20);
			labelSourceType.TabIndex = 9;
			labelSourceType.Text = "Choose a type of Json data:";
			// 
			// radioButtonExternal
			// 
			radioButtonExternal.AutoSize = true;
			radioButtonExternal.Dock = System.Windows.Forms.DockStyle.Bottom;
			radioButtonExternal.Location = new System.Drawing.Point(12, 40);
			radioButtonExternal.Margin = new System.Windows.Forms.Padding(8, 5, 4, 5);
			radioButtonExternal.Name = "radioButtonExternal";
			radioButtonExternal.Size = new System.Drawing.Size(203, 24);
			radioButtonExternal.TabIndex = 10;
			radioButtonExternal.TabStop = true;
			radioButtonExternal.Text = "External file or URL";
			radioButtonExternal.UseVisualStyleBackColor = true;
			// 
			// radioButtonEmbedded
			// 
			radioButtonEmbedded.AutoSize = true;
			radioButtonEmbedded.Dock = System.Windows.Forms.DockStyle.Bottom;
			radioButtonEmbedded.Location = new System.Drawing.Point(223, 40);
			radioButtonEmbedded.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			radioButtonEmbedded.Name = "radioButtonEmbedded";
			radioButtonEmbedded.Size = new System.Drawing.Size(112, 24);
			radioButtonEmbedded.TabIndex = 11;
			radioButtonEmbedded.TabStop = true;
			radioButtonEmbedded.Text = "Embedded";
			radioButtonEmbedded.UseVisualStyleBackColor = true;
			// 
			// JsonDataSourceControl
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			Controls.Add(tableLayoutPanel1);
			Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
			Name = "JsonDataSourceControl";
			Size = new System.Drawing.Size(734, 292);
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			ResumeLayout(false);
		}
		private System.Windows.Forms.Label connectionStringLabel;
		private System.Windows.Forms.Button buttonBuildJsonPath;
		private System.Windows.Forms.Button buttonBuildConnectionString;
		private System.Windows.Forms.TextBox textBoxConnectionString;
		private System.Windows.Forms.Label jsonPathLabel;
		private System.Windows.Forms.TextBox jsonPathTextBox;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label labelSourceType;
		private System.Windows.Forms.RadioButton radioButtonExternal;
		private System.Windows.Forms.RadioButton radioButtonEmbedded;

		#endregion
	}
}
