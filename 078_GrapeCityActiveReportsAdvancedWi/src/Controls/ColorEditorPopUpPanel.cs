/*
 * Puts a color editor control inside a pop-up panel, passing the Color property and the show and
 * close calls straight through to it. The constructor builds the child control first and only then
 * sets its font and subscribes to its ColorChanged event. Each color change is turned into a call
 * of the ClickAction callback. The owner may assign ClickAction at any time after construction.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Advanced.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using Color = System.Drawing.Color;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using GraphicsUnit = System.Drawing.GraphicsUnit;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using SystemColors = System.Drawing.SystemColors;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
    using ColorEditor = GrapeCity.ActiveReports.Design.Advanced.Controls.ColorEditorControl;
	internal class ColorEditorPopUpPanel : PopUpPanel
	{
		/// <summary>
		/// Called on each color change of the editor. While it is null, color changes raise
		/// nothing, because the handler uses a null-conditional invoke.
		/// </summary>
		internal Action ClickAction;

		private IContainer components;

		private ColorEditor colorEditorControl;

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Color Color
		{
			get
			{
				return colorEditorControl.Color;
			}
			set
			{
				colorEditorControl.Color = value;
			}
		}

		internal ColorEditorPopUpPanel()
		{
			InitializeComponent();
			((Control)(object)colorEditorControl).Font = new Font("Segoe UI", 9f, FontStyle.Regular, GraphicsUnit.Point, (byte)204);
			colorEditorControl.ColorChanged += ColorEditorControl_ColorChanged;
		}

		public void ShowEditor()
		{
			colorEditorControl.ShowEditor();
		}

		public void CloseEditor()
		{
			colorEditorControl.CloseEditor();
		}

		private void ColorEditorControl_ColorChanged(object sender, EventArgs e)
		{
			ClickAction?.Invoke();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			colorEditorControl = new ColorEditor();
			((Control)this).SuspendLayout();
			((Control)(object)colorEditorControl).BackColor = SystemColors.Control;
			((Control)(object)colorEditorControl).Location = new Point(1, 1);
			((Control)(object)colorEditorControl).Margin = new Padding(4);
			((Control)(object)colorEditorControl).Name = "colorEditorControl";
			((Control)(object)colorEditorControl).Size = new Size(271, 273);
			((Control)(object)colorEditorControl).TabIndex = 0;
			((ContainerControl)this).AutoScaleDimensions = new System.Drawing.SizeF(96f, 96f);
			((ContainerControl)this).AutoScaleMode = AutoScaleMode.Dpi;
			((Control)this).BackColor = Color.FromArgb(224, 224, 224);
			((Control)this).Controls.Add((Control)(object)colorEditorControl);
			((Control)this).Margin = new Padding(4, 4, 4, 4);
			((Control)this).Name = "ColorEditorPopUpPanel";
			((Control)this).Size = new Size(272, 276);
			((Control)this).ResumeLayout(false);
		}
	}
}
