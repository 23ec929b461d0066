/*
 * Provides a Windows Forms panel for editing a theme's twelve colors: four base colors, six
 * accents, and the hyperlink and followed-hyperlink colors. Assigning the Colors property converts
 * each stored HTML color string into its picker button. When a picker raises ColorChanged, its
 * handler repaints the matching parts of the four preview controls. It then converts the picked
 * color back to an HTML string and writes it into the held Colors value only when the text
 * differs, setting the dirty flag. Callers read IsDirty to learn whether the user changed anything
 * and call ResetIsDirtyState once they have taken the edits.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Themes;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Editors.ThemeEditor
{
	internal sealed class ColorsEditor : UserControl
	{
		#region fields
		/// <summary>
		/// Holds the theme colors being edited; every change handler reads and writes it, so it
		/// must not be null once a picker can raise ColorChanged.
		/// </summary>
		private Colors _colors;
		/// <summary>
		/// Set only by the picker change handlers and cleared only by ResetIsDirtyState; assigning
		/// Colors leaves it unchanged.
		/// </summary>
		private bool _isDirty;

		private System.ComponentModel.IContainer components = null;
		private Label lblColor1;
		private Label lblColor2;
		private Label lblColor4;
		private Label lblColor3;
		private Label lblAccent1;
		private Label lblAccent2;
		private Label lblAccent4;
		private Label lblAccent3;
		private Label lblAccent8;
		private Label lblAccent7;
		private Label lbkAccent6;
		private Label lblAccent5;
		private ColorPickerButton colorPickerAccent8;
		private ColorPickerButton colorPickerAccent7;
		private ColorPickerButton colorPickerAccent6;
		private ColorPickerButton colorPickerAccent5;
		private ColorPickerButton colorPickerAccent4;
		private ColorPickerButton colorPickerAccent3;
		private ColorPickerButton colorPickerAccent2;
		private ColorPickerButton colorPickerAccent1;
		private ColorPickerButton colorPicker4;
		private ColorPickerButton colorPicker3;
		private ColorPickerButton colorPicker2;
		private ColorPickerButton colorPicker1;
		private ColorsPreview colorsPreview4;
		private ColorsPreview colorsPreview3;
		private ColorsPreview colorsPreview2;
		private ColorsPreview colorsPreview1;

		internal Colors Colors
		{
			get
			{
				return _colors;
			}
			// Stores the given value and loads it into the pickers; later edits from the handlers
			// are written through _colors, which now holds this value.
			set
			{
				_colors = value;
				SetColors();
			}
		}
		/// <summary>
		/// Is IsDirty state
		/// </summary>
		public bool IsDirty
		{
			get
			{
				return _isDirty;
			}
		}
		/// <summary>
		/// Reset IsDirty state
		/// </summary>
		public void ResetIsDirtyState()
		{
			_isDirty = false;
		}
		#endregion
		#region ctor

		public ColorsEditor()
		{
			// Created before InitializeComponent so the handlers wired there always have a Colors
			// instance to compare against.
			_colors = new Colors();
			InitializeComponent();
		}
		#endregion
		#region private methods/event

		/// <summary>
		/// Maps stored strings to pickers in a fixed order: Dark1, Light1, Dark2 and Light2 go to
		/// pickers one to four, then the six accents, with pickers Accent7 and Accent8 taking the
		/// hyperlink colors.
		/// </summary>
		void SetColors()
		{
			colorPicker1.Color = ColorTranslator.FromHtml(_colors.Dark1);
			colorPicker2.Color = ColorTranslator.FromHtml(_colors.Light1);
			colorPicker3.Color = ColorTranslator.FromHtml(_colors.Dark2);
			colorPicker4.Color = ColorTranslator.FromHtml(_colors.Light2);
			colorPickerAccent1.Color = ColorTranslator.FromHtml(_colors.Accent1);
			colorPickerAccent2.Color = ColorTranslator.FromHtml(_colors.Accent2);
			colorPickerAccent3.Color = ColorTranslator.FromHtml(_colors.Accent3);
			colorPickerAccent4.Color = ColorTranslator.FromHtml(_colors.Accent4);
			colorPickerAccent5.Color = ColorTranslator.FromHtml(_colors.Accent5);
			colorPickerAccent6.Color = ColorTranslator.FromHtml(_colors.Accent6);
			colorPickerAccent7.Color = ColorTranslator.FromHtml(_colors.Hyperlink);
			colorPickerAccent8.Color = ColorTranslator.FromHtml(_colors.HyperlinkFollowed);

		}
		/// <summary>
		/// Dark1 is the text color of the first preview and the background of the second, so the
		/// two previews show the base pair in opposite roles. Pickers two to four follow the same
		/// crossing, with the second pair driving previews three and four.
		/// </summary>
		void ColorPicker1ColorChanged(object sender, EventArgs e)
		{
			colorsPreview1.TextColor = colorPicker1.Color;
			colorsPreview2.BackgroundControl = colorPicker1.Color;
			var strColor = ColorTranslator.ToHtml(colorPicker1.Color);
			// The comparison ignores case, so a stored value differing only in letter case, such
			// as #ff0000 against #FF0000, is not counted as an edit and leaves the dirty flag
			// alone.
			if (String.Compare(strColor, _colors.Dark1, true) != 0)
			{
				_colors.Dark1 = strColor;
				_isDirty = true;
			}
		}

		void ColorPicker2ColorChanged(object sender, EventArgs e)
		{
			colorsPreview1.BackgroundControl = colorPicker2.Color;
			colorsPreview2.TextColor = colorPicker2.Color;
			var strColor = ColorTranslator.ToHtml(colorPicker2.Color);
			if (String.Compare(strColor, _colors.Light1, true) != 0)
			{
				_colors.Light1 = strColor;
				_isDirty = true;
			}
		}
		void ColorPicker3ColorChanged(object sender, EventArgs e)
		{
			colorsPreview3.TextColor = colorPicker3.Color;
			colorsPreview4.BackgroundControl = colorPicker3.Color;
			var strColor = ColorTranslator.ToHtml(colorPicker3.Color);
			if (String.Compare(strColor, _colors.Dark2, true) != 0)
			{
				_colors.Dark2 = strColor;
				_isDirty = true;
			}
		}
		void ColorPicker4ColorChanged(object sender, EventArgs e)
		{
			colorsPreview4.TextColor = colorPicker4.Color;
			colorsPreview3.BackgroundControl = colorPicker4.Color;
			var strColor = ColorTranslator.ToHtml(colorPicker4.Color);
			if (String.Compare(strColor, _colors.Light2, true) != 0)
			{
				_colors.Light2 = strColor;
				_isDirty = true;
			}
		}
		/// <summary>
		/// Each accent goes to the same slot of all four previews, since every preview shows the
		/// full accent set over its own text and background.
		/// </summary>
		void ColorPickerAccent1ColorChanged(object sender, EventArgs e)
		{
			colorsPreview1.Accent1 = colorsPreview2.Accent1 = colorsPreview3.Accent1 = colorsPreview4.Accent1 = colorPickerAccent1.Color;
			var strColor = ColorTranslator.ToHtml(colorPickerAccent1.Color);
			if (String.Compare(strColor, _colors.Accent1, true) != 0)
			{
				_colors.Accent1 = strColor;
				_isDirty = true;
			}
		}
		void ColorPickerAccent2ColorChanged(object sender, EventArgs e)
		{
			colorsPreview1.Accent2 = colorsPreview2.Accent2 = colorsPreview3.Accent2 = colorsPreview4.Accent2 = colorPickerAccent2.Color;
			var strColor = ColorTranslator.ToHtml(colorPickerAccent2.Color);
			if (String.Compare(strColor, _colors.Accent2, true) != 0)
			{
				_colors.Accent2 = strColor;
				_isDirty = true;
			}
		}
		void ColorPickerAccent3ColorChanged(object sender, EventArgs e)
		{
			colorsPreview1.Accent3 = colorsPreview2.Accent3 = colorsPreview3.Accent3 = colorsPreview4.Accent3 = colorPickerAccent3.Color;
			var strColor = ColorTranslator.ToHtml(colorPickerAccent3.Color);
			if (String.Compare(strColor, _colors.Accent3, true) != 0)
			{
				_colors.Accent3 = strColor;
				_isDirty = true;
			}
		}
		void ColorPickerAccent4ColorChanged(object sender, EventArgs e)
		{
			colorsPreview1.Accent4 = colorsPreview2.Accent4 = colorsPreview3.Accent4 = colorsPreview4.Accent4 = colorPickerAccent4.Color;
			var strColor = ColorTranslator.ToHtml(colorPickerAccent4.Color);
			if (String.Compare(strColor, _colors.Accent4, true) != 0)
			{
				_colors.Accent4 = strColor;
				_isDirty = true;
			}
		}
		void ColorPickerAccent5ColorChanged(object sender, EventArgs e)
		{
			colorsPreview1.Accent5 = colorsPreview2.Accent5 = colorsPreview3.Accent5 = colorsPreview4.Accent5 = colorPickerAccent5.Color;
			var strColor = ColorTranslator.ToHtml(colorPickerAccent5.Color);
			if (String.Compare(strColor, _colors.Accent5, true) != 0)
			{
				_colors.Accent5 = strColor;
				_isDirty = true;
			}
		}

		void ColorPickerAccent6ColorChanged(object sender, EventArgs e)
		{
			colorsPreview1.Accent6 = colorsPreview2.Accent6 = colorsPreview3.Accent6 = colorsPreview4.Accent6 = colorPickerAccent6.Color;
			var strColor = ColorTranslator.ToHtml(colorPickerAccent6.Color);
			if (String.Compare(strColor, _colors.Accent6, true) != 0)
			{
				_colors.Accent6 = strColor;
				_isDirty = true;
			}
		}
		/// <summary>
		/// The seventh and eighth accent slots carry Hyperlink and HyperlinkFollowed rather than
		/// further accents.
		/// </summary>
		void ColorPickerAccent7ColorChanged(object sender, EventArgs e)
		{
			colorsPreview1.Accent7 = colorsPreview2.Accent7 = colorsPreview3.Accent7 = colorsPreview4.Accent7 = colorPickerAccent7.Color;
			var strColor = ColorTranslator.ToHtml(colorPickerAccent7.Color);
			if (String.Compare(strColor, _colors.Hyperlink, true) != 0)
			{
				_colors.Hyperlink = strColor;
				_isDirty = true;
			}
		}
		void ColorPickerAccent8ColorChanged(object sender, EventArgs e)
		{
			colorsPreview1.Accent8 = colorsPreview2.Accent8 = colorsPreview3.Accent8 = colorsPreview4.Accent8 = colorPickerAccent8.Color;
			var strColor = ColorTranslator.ToHtml(colorPickerAccent8.Color);
			if (String.Compare(strColor, _colors.HyperlinkFollowed, true) != 0)
			{
				_colors.HyperlinkFollowed = strColor;
				_isDirty = true;
			}
		}
		#endregion
		#region designer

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
		/// Each picker is set to Color.Empty before it is subscribed to ColorChanged, so that
		/// starting value does not run the handlers. The previews get fixed sample colors here,
		/// which stay until a picker handler replaces them. ResumeLayout(false) followed by
		/// PerformLayout applies layout once, after all controls are added.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorsEditor));
			this.lblColor1 = new Label();
			this.lblColor2 = new Label();
			this.lblColor4 = new Label();
			this.lblColor3 = new Label();
			this.lblAccent1 = new Label();
			this.lblAccent2 = new Label();
			this.lblAccent4 = new Label();
			this.lblAccent3 = new Label();
			this.lblAccent8 = new Label();
			this.lblAccent7 = new Label();
			this.lbkAccent6 = new Label();
			this.lblAccent5 = new Label();
			this.colorPickerAccent8 = new ColorPickerButton();
			this.colorPickerAccent7 = new ColorPickerButton();
			this.colorPickerAccent6 = new ColorPickerButton();
			this.colorPickerAccent5 = new ColorPickerButton();
			this.colorPickerAccent4 = new ColorPickerButton();
			this.colorPickerAccent3 = new ColorPickerButton();
			this.colorPickerAccent2 = new ColorPickerButton();
			this.colorPickerAccent1 = new ColorPickerButton();
			this.colorPicker4 = new ColorPickerButton();
			this.colorPicker3 = new ColorPickerButton();
			this.colorPicker2 = new ColorPickerButton();
			this.colorPicker1 = new ColorPickerButton();
			this.colorsPreview4 = new ColorsPreview();
			this.colorsPreview3 = new ColorsPreview();
			this.colorsPreview2 = new ColorsPreview();
			this.colorsPreview1 = new ColorsPreview();
			this.SuspendLayout();
			// 
			// lblColor1
			// 
			resources.ApplyResources(this.lblColor1, "lblColor1");
			this.lblColor1.Name = "lblColor1";
			// 
			// lblColor2
			// 
			resources.ApplyResources(this.lblColor2, "lblColor2");
			this.lblColor2.Name = "lblColor2";
			// 
			// lblColor4
			// 
			resources.ApplyResources(this.lblColor4, "lblColor4");
			this.lblColor4.Name = "lblColor4";
			// 
			// lblColor3
			// 
			resources.ApplyResources(this.lblColor3, "lblColor3");
			this.lblColor3.Name = "lblColor3";
			// 
			// lblAccent1
			// 
			resources.ApplyResources(this.lblAccent1, "lblAccent1");
			this.lblAccent1.Name = "lblAccent1";
			// 
			// lblAccent2
			// 
			resources.ApplyResources(this.lblAccent2, "lblAccent2");
			this.lblAccent2.Name = "lblAccent2";
			// 
			// lblAccent4
			// 
			resources.ApplyResources(this.lblAccent4, "lblAccent4");
			this.lblAccent4.Name = "lblAccent4";
			// 
			// lblAccent3
			// 
			resources.ApplyResources(this.lblAccent3, "lblAccent3");
			this.lblAccent3.Name = "lblAccent3";
			// 
			// lblAccent8
			// 
			resources.ApplyResources(this.lblAccent8, "lblAccent8");
			this.lblAccent8.Name = "lblAccent8";
			// 
			// lblAccent7
			// 
			resources.ApplyResources(this.lblAccent7, "lblAccent7");
			this.lblAccent7.Name = "lblAccent7";
			// 
			// lbkAccent6
			// 
			resources.ApplyResources(this.lbkAccent6, "lbkAccent6");
			this.lbkAccent6.Name = "lbkAccent6";
			// 
			// lblAccent5
			// 
			resources.ApplyResources(this.lblAccent5, "lblAccent5");
			this.lblAccent5.Name = "lblAccent5";
			// 
			// colorPickerAccent8
			// 
			this.colorPickerAccent8.Color = Color.Empty;
			resources.ApplyResources(this.colorPickerAccent8, "colorPickerAccent8");
			this.colorPickerAccent8.Name = "colorPickerAccent8";
			this.colorPickerAccent8.ColorChanged += new EventHandler(this.ColorPickerAccent8ColorChanged);
			// 
			// colorPickerAccent7
			// 
			this.colorPickerAccent7.Color = Color.Empty;
			resources.ApplyResources(this.colorPickerAccent7, "colorPickerAccent7");
			this.colorPickerAccent7.Name = "colorPickerAccent7";
			this.colorPickerAccent7.ColorChanged += new EventHandler(this.ColorPickerAccent7ColorChanged);
			// 
			// colorPickerAccent6
			// 
			this.colorPickerAccent6.Color = Color.Empty;
			resources.ApplyResources(this.colorPickerAccent6, "colorPickerAccent6");
			this.colorPickerAccent6.Name = "colorPickerAccent6";
			this.colorPickerAccent6.ColorChanged += new EventHandler(this.ColorPickerAccent6ColorChanged);
			// 
			// colorPickerAccent5
			// 
			this.colorPickerAccent5.Color = Color.Empty;
			resources.ApplyResources(this.colorPickerAccent5, "colorPickerAccent5");
			this.colorPickerAccent5.Name = "colorPickerAccent5";
			this.colorPickerAccent5.ColorChanged += new EventHandler(this.ColorPickerAccent5ColorChanged);
			// 
			// colorPickerAccent4
			// 
			this.colorPickerAccent4.Color = Color.Empty;
			resources.ApplyResources(this.colorPickerAccent4, "colorPickerAccent4");
			this.colorPickerAccent4.Name = "colorPickerAccent4";
			this.colorPickerAccent4.ColorChanged += new EventHandler(this.ColorPickerAccent4ColorChanged);
			// 
			// colorPickerAccent3
			// 
			this.colorPickerAccent3.Color = Color.Empty;
			resources.ApplyResources(this.colorPickerAccent3, "colorPickerAccent3");
			this.colorPickerAccent3.Name = "colorPickerAccent3";
			this.colorPickerAccent3.ColorChanged += new EventHandler(this.ColorPickerAccent3ColorChanged);
			// 
			// colorPickerAccent2
			// 
			this.colorPickerAccent2.Color = Color.Empty;
			resources.ApplyResources(this.colorPickerAccent2, "colorPickerAccent2");
			this.colorPickerAccent2.Name = "colorPickerAccent2";
			this.colorPickerAccent2.ColorChanged += new EventHandler(this.ColorPickerAccent2ColorChanged);
			// 
			// colorPickerAccent1
			// 
			this.colorPickerAccent1.Color = Color.Empty;
			resources.ApplyResources(this.colorPickerAccent1, "colorPickerAccent1");
			this.colorPickerAccent1.Name = "colorPickerAccent1";
			this.colorPickerAccent1.ColorChanged += new EventHandler(this.ColorPickerAccent1ColorChanged);
			// 
			// colorPicker4
			// 
			this.colorPicker4.Color = Color.Empty;
			resources.ApplyResources(this.colorPicker4, "colorPicker4");
			this.colorPicker4.Name = "colorPicker4";
			this.colorPicker4.ColorChanged += new EventHandler(this.ColorPicker4ColorChanged);
			// 
			// colorPicker3
			// 
			this.colorPicker3.Color = Color.Empty;
			resources.ApplyResources(this.colorPicker3, "colorPicker3");
			this.colorPicker3.Name = "colorPicker3";
			this.colorPicker3.ColorChanged += new EventHandler(this.ColorPicker3ColorChanged);
			// 
			// colorPicker2
			// 
			this.colorPicker2.Color = Color.Empty;
			resources.ApplyResources(this.colorPicker2, "colorPicker2");
			this.colorPicker2.Name = "colorPicker2";
			this.colorPicker2.ColorChanged += new EventHandler(this.ColorPicker2ColorChanged);
			// 
			// colorPicker1
			// 
			this.colorPicker1.Color = Color.Empty;
			resources.ApplyResources(this.colorPicker1, "colorPicker1");
			this.colorPicker1.Name = "colorPicker1";
			this.colorPicker1.ColorChanged += new EventHandler(this.ColorPicker1ColorChanged);
			// 
			// colorsPreview4
			// 
			this.colorsPreview4.Accent1 = Color.Red;
			this.colorsPreview4.Accent2 = Color.Fuchsia;
			this.colorsPreview4.Accent3 = Color.SlateBlue;
			this.colorsPreview4.Accent4 = Color.Lime;
			this.colorsPreview4.Accent5 = Color.LightSlateGray;
			this.colorsPreview4.Accent6 = SystemColors.MenuHighlight;
			this.colorsPreview4.Accent7 = Color.Yellow;
			this.colorsPreview4.Accent8 = Color.Pink;
			this.colorsPreview4.BackColor = Color.Black;
			this.colorsPreview4.BackgroundControl = Color.Black;
			resources.ApplyResources(this.colorsPreview4, "colorsPreview4");
			this.colorsPreview4.Name = "colorsPreview4";
			this.colorsPreview4.TabStop = false;
			this.colorsPreview4.TextColor = Color.White;
			// 
			// colorsPreview3
			// 
			this.colorsPreview3.Accent1 = Color.Red;
			this.colorsPreview3.Accent2 = Color.Fuchsia;
			this.colorsPreview3.Accent3 = Color.SlateBlue;
			this.colorsPreview3.Accent4 = Color.Lime;
			this.colorsPreview3.Accent5 = Color.LightSlateGray;
			this.colorsPreview3.Accent6 = SystemColors.MenuHighlight;
			this.colorsPreview3.Accent7 = Color.Yellow;
			this.colorsPreview3.Accent8 = Color.Pink;
			this.colorsPreview3.BackColor = Color.Black;
			this.colorsPreview3.BackgroundControl = Color.Black;
			resources.ApplyResources(this.colorsPreview3, "colorsPreview3");
			this.colorsPreview3.Name = "colorsPreview3";
			this.colorsPreview3.TabStop = false;
			this.colorsPreview3.TextColor = Color.White;
			// 
			// colorsPreview2
			// 
			this.colorsPreview2.Accent1 = Color.Red;
			this.colorsPreview2.Accent2 = Color.Fuchsia;
			this.colorsPreview2.Accent3 = Color.SlateBlue;
			this.colorsPreview2.Accent4 = Color.Lime;
			this.colorsPreview2.Accent5 = Color.LightSlateGray;
			this.colorsPreview2.Accent6 = SystemColors.MenuHighlight;
			this.colorsPreview2.Accent7 = Color.Yellow;
			this.colorsPreview2.Accent8 = Color.Pink;
			this.colorsPreview2.BackColor = Color.Black;
			this.colorsPreview2.BackgroundControl = Color.Black;
			resources.ApplyResources(this.colorsPreview2, "colorsPreview2");
			this.colorsPreview2.Name = "colorsPreview2";
			this.colorsPreview2.TabStop = false;
			this.colorsPreview2.TextColor = Color.White;
			// 
			// colorsPreview1
			// 
			this.colorsPreview1.Accent1 = Color.Red;
			this.colorsPreview1.Accent2 = Color.Fuchsia;
			this.colorsPreview1.Accent3 = Color.SlateBlue;
			this.colorsPreview1.Accent4 = Color.Lime;
			this.colorsPreview1.Accent5 = Color.LightSlateGray;
			this.colorsPreview1.Accent6 = SystemColors.MenuHighlight;
			this.colorsPreview1.Accent7 = Color.Yellow;
			this.colorsPreview1.Accent8 = Color.Pink;
			this.colorsPreview1.BackColor = Color.Black;
			this.colorsPreview1.BackgroundControl = Color.Black;
			resources.ApplyResources(this.colorsPreview1, "colorsPreview1");
			this.colorsPreview1.Name = "colorsPreview1";
			this.colorsPreview1.TabStop = false;
			this.colorsPreview1.TextColor = Color.White;
			// 
			// ColorsEditor
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.BackColor = Color.Transparent;
			this.Controls.Add(this.colorPickerAccent8);
			this.Controls.Add(this.lblAccent8);
			this.Controls.Add(this.colorPickerAccent7);
			this.Controls.Add(this.lblAccent7);
			this.Controls.Add(this.colorPickerAccent6);
			this.Controls.Add(this.lbkAccent6);
			this.Controls.Add(this.colorPickerAccent5);
			this.Controls.Add(this.lblAccent5);
			this.Controls.Add(this.colorPickerAccent4);
			this.Controls.Add(this.lblAccent4);
			this.Controls.Add(this.colorPickerAccent3);
			this.Controls.Add(this.lblAccent3);
			this.Controls.Add(this.colorPickerAccent2);
			this.Controls.Add(this.lblAccent2);
			this.Controls.Add(this.colorPickerAccent1);
			this.Controls.Add(this.lblAccent1);
			this.Controls.Add(this.colorPicker4);
			this.Controls.Add(this.lblColor4);
			this.Controls.Add(this.colorPicker3);
			this.Controls.Add(this.lblColor3);
			this.Controls.Add(this.colorPicker2);
			this.Controls.Add(this.lblColor2);
			this.Controls.Add(this.colorPicker1);
			this.Controls.Add(this.lblColor1);
			this.Controls.Add(this.colorsPreview4);
			this.Controls.Add(this.colorsPreview3);
			this.Controls.Add(this.colorsPreview2);
			this.Controls.Add(this.colorsPreview1);
			this.Name = "ColorsEditor";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
