/*
 * Designer half of ArMessageBox: a TableLayoutPanel lays out the icon, header, body text and an OK
 * button whose Cancel result also lets Escape close the fixed-size dialog.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Controls
{
	partial class ArMessageBox
	{
		private IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private PictureBox pictureBox;
		private Button okBtn;
		private Label textLbl;
		private Label headerLbl;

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

		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.okBtn = new System.Windows.Forms.Button();
			this.textLbl = new System.Windows.Forms.Label();
			this.headerLbl = new System.Windows.Forms.Label();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.okBtn, 2, 2);
			this.tableLayoutPanel1.Controls.Add(this.textLbl, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.headerLbl, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.pictureBox, 0, 0);
			this.tableLayoutPanel1.Location = new System.Drawing.Point(12, 12);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(360, 123);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// okBtn
			// 
			this.okBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.okBtn.Location = new System.Drawing.Point(267, 97);
			this.okBtn.Margin = new System.Windows.Forms.Padding(3, 12, 3, 3);
			this.okBtn.Name = "okBtn";
			this.okBtn.Size = new System.Drawing.Size(90, 23);
			this.okBtn.TabIndex = 1;
			this.okBtn.Text = "OK";
			this.okBtn.UseVisualStyleBackColor = true;
			// 
			// textLbl
			// 
			this.textLbl.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.textLbl, 2);
			this.textLbl.Location = new System.Drawing.Point(70, 72);
			this.textLbl.Margin = new System.Windows.Forms.Padding(3, 4, 3, 0);
			this.textLbl.Name = "textLbl";
			this.textLbl.Size = new System.Drawing.Size(31, 13);
			this.textLbl.TabIndex = 4;
			this.textLbl.Text = "Text.";
			// 
			// headerLbl
			// 
			this.headerLbl.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.headerLbl, 2);
			this.headerLbl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.headerLbl.ForeColor = System.Drawing.SystemColors.HotTrack;
			this.headerLbl.Location = new System.Drawing.Point(70, 16);
			this.headerLbl.Margin = new System.Windows.Forms.Padding(3, 16, 3, 0);
			this.headerLbl.Name = "headerLbl";
			this.headerLbl.Size = new System.Drawing.Size(80, 16);
			this.headerLbl.TabIndex = 3;
			this.headerLbl.Text = "Header text.";
			// 
			// pictureBox
			// 
			this.pictureBox.Location = new System.Drawing.Point(16, 16);
			this.pictureBox.Margin = new System.Windows.Forms.Padding(16);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(35, 36);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// 
			// ArMessageBox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoSize = true;
			this.CancelButton = this.okBtn;
			this.ClientSize = new System.Drawing.Size(384, 142);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(400, 8000);
			this.MinimizeBox = false;
			this.Name = "ArMessageBox";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
	}
}
