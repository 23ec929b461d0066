/*
 * Hosts a color editor control inside a pop-up panel and passes its color, show and close calls
 * straight through to that control. The constructor builds the child control first, then sets its
 * font and subscribes to its color change event, so an owner-supplied ClickAction runs each time
 * the editor reports a new color.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Advanced.Controls
{
	/// <summary>
	/// The Color Editor Panel for setting colors in style and appearance settings.
	/// </summary>
	internal class ColorEditorPopUpPanel : GrapeCity.ActiveReports.Viewer.Win.Controls.PopUpPanel
	{ //PopUpPanel - being used for custom style in Panel
		/// <summary>
		/// Optional callback set by the owner; while it is null, color changes are simply ignored.
		/// </summary>
		internal System.Action ClickAction = null;

		private System.ComponentModel.IContainer components;

		private ColorEditorControl colorEditorControl;

		internal ColorEditorPopUpPanel()
		{
			InitializeComponent();
			// Must follow InitializeComponent, because colorEditorControl does not exist before
			// that call.
			colorEditorControl.Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0xCC)));
			colorEditorControl.ColorChanged += new System.EventHandler(this.ColorEditorControl_ColorChanged);
		}

		/// <summary>
		/// Shows Color Editor.
		/// </summary>
		public void ShowEditor()
		{
			colorEditorControl.ShowEditor();
		}

		/// <summary>
		/// Closes Color Editor.
		/// </summary>
		public void CloseEditor()
		{
			colorEditorControl.CloseEditor();
		}

		private void ColorEditorControl_ColorChanged(object sender, EventArgs e)
		{
			if (ClickAction != null)
			{
				ClickAction();
			}
		}

		/// <summary>
		/// Gets or Sets color for the Color Editor.
		/// </summary>
		public System.Drawing.Color Color
		{
			get
			{
				return this.colorEditorControl.Color;
			}
			set
			{
				this.colorEditorControl.Color = value;
			}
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
			// The base call disposes the panel's child controls, including colorEditorControl,
			// which is held in Controls rather than in components.
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.colorEditorControl = new ColorEditorControl();
			this.SuspendLayout();
			//
			// colorEditorControl
			//
			this.colorEditorControl.BackColor = System.Drawing.SystemColors.Control;
			this.colorEditorControl.Location = new System.Drawing.Point(1, 1);
			this.colorEditorControl.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.colorEditorControl.Name = "colorEditorControl";
			this.colorEditorControl.Size = new System.Drawing.Size(271, 273);
			this.colorEditorControl.TabIndex = 0;
			//
			// ColorEditorPopUpPanel
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.Color.FromArgb(224, 224, 224);
			this.Controls.Add(this.colorEditorControl);
			this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			this.Name = "ColorEditorPopUpPanel";
			this.Size = new System.Drawing.Size(272, 276);
			this.ResumeLayout(false);
		}
	}
}
