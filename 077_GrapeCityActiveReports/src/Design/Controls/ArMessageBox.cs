/*
 * Shows a modal message dialog with an optional system icon, a highlighted header line, a body
 * text and one OK button. Show builds the form and calls ShowDialog with the given owner, so it
 * returns only after the dialog closes.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win;

namespace GrapeCity.ActiveReports.Design.Controls
{
	internal class ArMessageBox : Form
	{
		private System.ComponentModel.IContainer components;
		private TableLayoutPanel tableLayoutPanel1;
		private PictureBox pictureBox;
		private Button okBtn;
		private Label textLbl;
		private Label headerLbl;

		internal ArMessageBox(string text, string header, string caption, MessageBoxIcon icon)
		{
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;

			// Only Information, Warning and Error get an image; any other icon value leaves the
			// picture box empty.
			pictureBox.Image = icon == MessageBoxIcon.Information ? SystemIcons.Information.ToBitmap() :
				icon == MessageBoxIcon.Warning ? SystemIcons.Warning.ToBitmap() :
				icon == MessageBoxIcon.Error ? SystemIcons.Error.ToBitmap() : null;
			Text = caption;
			headerLbl.Text = header;
			textLbl.Text = text;
		}

		public static new void Show(IWin32Window owner, string text, string header, string caption, MessageBoxIcon icon)
		{
			var box = new ArMessageBox(text, header, caption, icon);
			box.ShowDialog(owner);
		}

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

		/// <summary>
		/// The OK button is also the form's CancelButton and returns Cancel, so OK, Escape and
		/// closing the window all end the dialog the same way.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.okBtn = new Button();
			this.textLbl = new Label();
			this.headerLbl = new Label();
			this.pictureBox = new PictureBox();
			this.tableLayoutPanel1.SuspendLayout();
			((ISupportInitialize)(this.pictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.okBtn, 2, 2);
			this.tableLayoutPanel1.Controls.Add(this.textLbl, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.headerLbl, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.pictureBox, 0, 0);
			this.tableLayoutPanel1.Location = new Point(12, 12);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 3;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.Size = new Size(360, 123);
			this.tableLayoutPanel1.TabIndex = 0;
			// 
			// okBtn
			// 
			this.okBtn.DialogResult = DialogResult.Cancel;
			this.okBtn.Location = new Point(267, 97);
			this.okBtn.Margin = new Padding(3, 12, 3, 3);
			this.okBtn.Name = "okBtn";
			this.okBtn.Size = new Size(90, 23);
			this.okBtn.TabIndex = 1;
			this.okBtn.Text = "OK";
			this.okBtn.UseVisualStyleBackColor = true;
			// 
			// textLbl
			// 
			this.textLbl.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.textLbl, 2);
			this.textLbl.Location = new Point(70, 72);
			this.textLbl.Margin = new Padding(3, 4, 3, 0);
			this.textLbl.Name = "textLbl";
			this.textLbl.Size = new Size(31, 13);
			this.textLbl.TabIndex = 4;
			this.textLbl.Text = "Text.";
			// 
			// headerLbl
			// 
			this.headerLbl.AutoSize = true;
			this.tableLayoutPanel1.SetColumnSpan(this.headerLbl, 2);
			this.headerLbl.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.headerLbl.ForeColor = SystemColors.HotTrack;
			this.headerLbl.Location = new Point(70, 16);
			this.headerLbl.Margin = new Padding(3, 16, 3, 0);
			this.headerLbl.Name = "headerLbl";
			this.headerLbl.Size = new Size(80, 16);
			this.headerLbl.TabIndex = 3;
			this.headerLbl.Text = "Header text.";
			// 
			// pictureBox
			// 
			this.pictureBox.Location = new Point(16, 16);
			this.pictureBox.Margin = new Padding(16);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new Size(35, 36);
			this.pictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			// 
			// ArMessageBox
			// 
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoSize = true;
			this.CancelButton = this.okBtn;
			this.ClientSize = new Size(384, 142);
			this.Controls.Add(this.tableLayoutPanel1);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.MaximizeBox = false;
			this.MaximumSize = new Size(400, 8000);
			this.MinimizeBox = false;
			this.Name = "ArMessageBox";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((ISupportInitialize)(this.pictureBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
