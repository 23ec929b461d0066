using System.ComponentModel;
using System.Drawing;
using GrapeCity.ActiveReports.Viewer.Win.Controls;

namespace GrapeCity.ActiveReports.Design.Controls
{
	partial class AdvancedCombobox
	{
		private IContainer components;
		private AdvancedComboBoxButton button;
		private System.Windows.Forms.Panel panel;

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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedCombobox));
			this.button = new AdvancedComboBoxButton();
			this.panel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// button
			// 
			this.button.Active = false;
			this.button.ActiveColor = System.Drawing.Color.Empty;
			this.button.ActiveFontColor = System.Drawing.Color.Black;
			this.button.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(241)))), ((int)(((byte)(241)))));
			this.button.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.button.Dock = System.Windows.Forms.DockStyle.Fill;
			this.button.Image = ((System.Drawing.Image)(resources.GetObject("button.Image")));
			this.button.Text = " ";
			this.button.Location = new System.Drawing.Point(0, 0);
			this.button.MinimumSize = new System.Drawing.Size(50, 20);
			this.button.Name = "button";
			this.button.NonActiveColor = System.Drawing.Color.Empty;
			this.button.NonActiveFontColor = System.Drawing.Color.Black;
			this.button.Size = new System.Drawing.Size(120, 40);
			this.button.TabIndex = 0;
			this.button.UseVisualStyleBackColor = false;
			this.button.Click += button1_Click;
			// 
			// AdvancedCombobox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.button);
			this.Name = "AdvancedCombobox";
			this.Size = new System.Drawing.Size(120, 40);
			this.ResumeLayout(false);

		}

	    private PopUpDropDown dropDown;
		private System.Windows.Forms.ListBox listBox;
		
		private Image _openedImage;
		private Image _closedImage;
		private bool _opened;
	}
}
