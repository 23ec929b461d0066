using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	partial class TitleBarLabel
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
			this._label = new GrapeCity.ActiveReports.Design.Advanced.Controls.PassThroughLabel();
			this.SuspendLayout();
			// 
			// _label
			// 
			this._label.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
									| System.Windows.Forms.AnchorStyles.Left)));
			this._label.AutoSize = true;
			this._label.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this._label.Location = new System.Drawing.Point(243, 5);
			this._label.Name = "_label";
			this._label.Size = new System.Drawing.Size(80, 15);
			this._label.TabIndex = 0;
			this._label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// TitleBarLabel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this._label);
			this.Name = "TitleBarLabel";
			this.Size = new System.Drawing.Size(524, 23);
			this.Text = "ActiveReports";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private PassThroughLabel _label;
	}
}
