/*
 * A WinForms user control edits a chart FontInfo: its face, size, bold, italic and underline
 * flags, colour and angle. When it is also given an object and a reflected property, it edits that
 * object's text alignment too. A caller attaches a FontInfo through InitFrom or DisplayedObject,
 * and redisplayObject copies its values into the toolbar buttons. Each toolbar handler writes its
 * change straight back into the attached FontInfo, building a new Font from the old one's
 * attributes. It then calls dropDownChooseStyle.OnObjectChanged and redraws the strip. Choosing a
 * preset in the style picker goes the other way: copyStyleFrom copies that preset into the
 * FontInfo.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

using GrapeCity.ActiveReports.Chart.Win;
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using System.Reflection;

using Font = GrapeCity.ActiveReports.Chart.Drawing.Font;
using FontStyle = GrapeCity.ActiveReports.Chart.Drawing.FontStyle;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars
{
	internal class ToolBarFont : System.Windows.Forms.UserControl, IDisplayedObjectHolder
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolStrip toolBarFontStyle;
		private System.Windows.Forms.ToolStripSeparator tb4Sep1;
		private GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.FontNameToolBtn tbFontFace;
		private System.Windows.Forms.ToolStripSeparator tb4Sep2;
		private GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.FontSizeToolBtn tbFontSize;
		private System.Windows.Forms.ToolStripSeparator tb4Sep3;
		private System.Windows.Forms.ToolStripButton tbFontBold;
		private System.Windows.Forms.ToolStripButton tbFontItalic;
		private System.Windows.Forms.ToolStripButton tbFontUnderline;
		private System.Windows.Forms.ToolStripSeparator tb4Sep4;
		private System.Windows.Forms.ToolStripDropDownButton chooseStyleDropDownButton;
		private System.Windows.Forms.ToolStripDropDownButton textAlignDropDownButton;
		private System.Windows.Forms.ToolStripDropDownButton chooseAngleDropDownButton;
		private System.Windows.Forms.ToolStripDropDownButton chooseTextColorDropDownButton;
		private System.Windows.Forms.ImageList imageList1;
		/// <summary>
		/// The FontInfo being edited. It is null until InitFrom receives one, and each
		/// font-changing handler returns early while it is null.
		/// </summary>
		private FontInfo font;
		/// <summary>
		/// The four drop-down panels are created with the control and attached as the DropDown of
		/// their toolbar buttons at the end of the constructor.
		/// </summary>
		private readonly StylePickerToolBtn dropDownChooseStyle = new StylePickerToolBtn();
		private readonly TextAlignToolBtn dropDownTextAlign = new TextAlignToolBtn();
		private readonly AngleToolBtn dropDownChooseAngle = new AngleToolBtn();
		private readonly ChooseColorToolBtn dropDownChooseTextColor = new ChooseColorToolBtn();
		/// <summary>
		/// InitFrom sets this field and textAlignmentProperty together and clears them together, so
		/// whenever it is non-null the property is non-null as well.
		/// </summary>
		private object textObject;
		private PropertyInfo textAlignmentProperty;
		private System.Windows.Forms.ToolStripSeparator tbSep5;
		private System.Windows.Forms.Label labelStyle;
		
		public ToolBarFont() : this(false)
		{}
		
		/// <summary>
		/// InitializeComponent must run first because every later line uses controls it creates.
		/// Setting Height after it makes the control exactly one toolbar tall.
		/// </summary>
		public ToolBarFont(bool isStyleAvailable)
		{
			InitializeComponent();
			Font = DefaultFontFactory.DefaultWinFormsFont;
			toolBarFontStyle.Font = DefaultFontFactory.DefaultWinFormsFont;
			toolBarFontStyle.Renderer = new ToolBarRenderer();
			LocalizeComponent();

			dropDownChooseStyle.ObjectType = typeof (FontInfo);
			dropDownChooseStyle.StyleChanged += chooseStyle_StyleChanged;

			Height = toolBarFontStyle.Height;
			// Only true is applied here. When the argument is false, the style picker and its
			// label keep the visibility they got from the designer resources.
			if (isStyleAvailable)
				IsStyleAvailable = true;
            
			dropDownChooseTextColor.Control.Picked += TextColor_Picked;
			dropDownChooseAngle.Control.Picked += Angle_Picked;
			dropDownTextAlign.Control.Picked += TextAlign_Picked;

			tbFontFace.SelectedIndexChanged += TbFontFace_SelectedIndexChanged;
			tbFontSize.SelectedIndexChanged += TbFontSize_SelectedIndexChanged;

			chooseStyleDropDownButton.DropDown = dropDownChooseStyle;
			textAlignDropDownButton.DropDown = dropDownTextAlign;
			chooseAngleDropDownButton.DropDown = dropDownChooseAngle;
			chooseTextColorDropDownButton.DropDown = dropDownChooseTextColor;
		}

		/// <summary>
		/// Sets the tooltips and the style label from localized strings. It also gives every item
		/// the same default WinForms font as the strip itself.
		/// </summary>
		private void LocalizeComponent()
		{
			chooseStyleDropDownButton.ToolTipText = strings.ChooseStyle;
			chooseStyleDropDownButton.Font = DefaultFontFactory.DefaultWinFormsFont;
            
			chooseTextColorDropDownButton.ToolTipText = strings.TextColor;
			chooseTextColorDropDownButton.Font = DefaultFontFactory.DefaultWinFormsFont;
            
			labelStyle.Text = strings.Style;
			labelStyle.Font = DefaultFontFactory.DefaultWinFormsFont;

			tbFontBold.ToolTipText = strings.Bold;
			tbFontBold.Font = DefaultFontFactory.DefaultWinFormsFont;
            
			tbFontItalic.ToolTipText = strings.Italic;
			tbFontItalic.Font = DefaultFontFactory.DefaultWinFormsFont;
            
			tbFontUnderline.ToolTipText = strings.Underline;
			tbFontUnderline.Font = DefaultFontFactory.DefaultWinFormsFont;
            
			tbFontSize.ToolTipText = strings.FontSize;
			tbFontSize.Font = DefaultFontFactory.DefaultWinFormsFont;
            
			tbFontFace.ToolTipText = strings.FontName;
			tbFontFace.Font = DefaultFontFactory.DefaultWinFormsFont;

			chooseAngleDropDownButton.ToolTipText = strings.ChooseAngle;
			chooseAngleDropDownButton.Font = DefaultFontFactory.DefaultWinFormsFont;
            
			textAlignDropDownButton.ToolTipText = strings.TextAlignment;
			textAlignDropDownButton.Font = DefaultFontFactory.DefaultWinFormsFont;
		}

		public bool IsStyleAvailable
		{
			get { return chooseStyleDropDownButton.Visible; }
			// One assignment shows or hides both the style picker and its label. The getter reads
			// only the picker.
			set { chooseStyleDropDownButton.Visible = labelStyle.Visible = value; }
		}
		
		public void InitFrom(FontInfo font)
		{
			InitFrom(font, null, null);
		}

		/// <summary>
		/// A null title detaches everything through the FontInfo overload. Otherwise the title's
		/// TextAlignment property is read and written through reflection.
		/// </summary>
		public void InitFrom(Title title)
		{
			if (title == null)
			{
				InitFrom((FontInfo)null);
			}
			else
			{
				InitFrom(title.Font, title, typeof(Title).GetProperty("TextAlignment"));
			}
		}

		/// <summary>
		/// The alignment button is shown only when both the object and the property are supplied.
		/// The local named fontVisible controls that button, not the font controls.
		/// </summary>
		public void InitFrom(FontInfo font, object textObject, PropertyInfo textAlignProperty)
		{
			this.font = font;

			bool fontVisible = textAlignProperty != null && textObject != null;

			// Layout is suspended and resumed only when the button's visibility actually changes,
			// so repeated calls with the same kind of target do not relayout the strip.
			if (textAlignDropDownButton.Available != fontVisible)
			{
				SuspendLayout();
				textAlignDropDownButton.Visible = fontVisible;
				ResumeLayout(true);
			}

			if (fontVisible)
			{
				this.textObject = textObject;
				this.textAlignmentProperty = textAlignProperty;
				// The property value is cast to Alignment, so it must hold an Alignment value or
				// the cast throws.
				dropDownTextAlign.Alignment = (Alignment)textAlignProperty.GetValue(textObject, null);
			}
			else
			{
				this.textObject = null;
				this.textAlignmentProperty = null;
			}

			// With a null font the field is cleared, which turns the font handlers into no-ops.
			// The buttons keep showing whatever they displayed before.
			if (font == null) return;
			// The picker gets the new object before the buttons are refreshed, and only afterwards
			// is told that the object changed.
			dropDownChooseStyle.ObjectValue = this.font;
			redisplayObject();
			dropDownChooseStyle.OnObjectChanged();
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Object DisplayedObject
		{
			get { return font; }
			// Any value that is not a FontInfo becomes null and detaches the toolbar.
			set { InitFrom(value as FontInfo); }
		}
		
		private void redisplayObject()
		{
			if (font == null) return;
			dropDownChooseTextColor.Color = font.Color;
			// The angle and size are cast to int for display, so a fractional value such as 45.7
			// is shown as 45.
			dropDownChooseAngle.Angle = (int) font.Angle;
			tbFontFace.FontName = font.Font.Name;
			tbFontSize.FontSize = (int) font.Font.Size;
			// Setting Checked on the style buttons raises CheckedChanged. The handlers then
			// rebuild the font from flags that already match it.
			tbFontBold.Checked = font.Font.Bold;
			tbFontItalic.Checked = font.Font.Italic;
			tbFontUnderline.Checked = font.Font.Underline;
			toolBarFontStyle.Invalidate();
 		}

		/// <summary>
		/// Applies a preset's colour, angle and font to the edited object. Colour and angle are set
		/// before the font, so if the font cannot be built they stay changed while the font goes
		/// back to its backup. A null template, or no attached FontInfo, changes nothing but the
		/// toolbar is still redrawn.
		/// </summary>
		private void copyStyleFrom(FontInfo template)
		{
			if (template != null && font != null)
			{
				font.Color = template.Color;
				font.Angle = template.Angle;
				Font backup = font.Font;
				try
				{
					// The font is copied whole from the template, including its unit, charset and
					// vertical flag, not only its face, size and style.
					font.Font = new Font(template.Font.Name, template.Font.Size, 
						template.Font.Style, template.Font.Unit, 
						template.Font.GdiCharSet, template.Font.GdiVerticalFont);
				}
				catch 
				{
					MessageBox.Show(this, strings.CantChangeFont);
					font.Font = backup;
				}
			}
			redisplayObject();
			toolBarFontStyle.Invalidate(true);
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolBarFont));
			this.toolBarFontStyle = new System.Windows.Forms.ToolStrip();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.chooseStyleDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.tb4Sep1 = new System.Windows.Forms.ToolStripSeparator();
			this.tbFontFace = new GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.FontNameToolBtn();
			this.tb4Sep2 = new System.Windows.Forms.ToolStripSeparator();
			this.tbFontSize = new GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns.FontSizeToolBtn();
			this.tb4Sep3 = new System.Windows.Forms.ToolStripSeparator();
			this.tbFontBold = new System.Windows.Forms.ToolStripButton();
			this.tbFontItalic = new System.Windows.Forms.ToolStripButton();
			this.tbFontUnderline = new System.Windows.Forms.ToolStripButton();
			this.textAlignDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.tb4Sep4 = new System.Windows.Forms.ToolStripSeparator();
			this.chooseTextColorDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.tbSep5 = new System.Windows.Forms.ToolStripSeparator();
			this.chooseAngleDropDownButton = new System.Windows.Forms.ToolStripDropDownButton();
			this.labelStyle = new System.Windows.Forms.Label();
			this.toolBarFontStyle.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolBarFontStyle
			// 
			this.toolBarFontStyle.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.chooseStyleDropDownButton,
            this.tb4Sep1,
            this.tbFontFace,
            this.tb4Sep2,
            this.tbFontSize,
            this.tb4Sep3,
            this.tbFontBold,
            this.tbFontItalic,
            this.tbFontUnderline,
            this.textAlignDropDownButton,
            this.tb4Sep4,
            this.chooseTextColorDropDownButton,
            this.tbSep5,
            this.chooseAngleDropDownButton});
			resources.ApplyResources(this.toolBarFontStyle, "toolBarFontStyle");
			this.toolBarFontStyle.Name = "toolBarFontStyle";
			this.toolBarFontStyle.ImageList = this.imageList1;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Lime;
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			// 
			// chooseStyleDropDownButton
			// 
			resources.ApplyResources(this.chooseStyleDropDownButton, "chooseStyleDropDownButton");
			this.chooseStyleDropDownButton.Name = "chooseStyleDropDownButton";
			this.chooseStyleDropDownButton.Size = DpiHelper.ScaleSizeToDevice(this.chooseStyleDropDownButton.Size);
			this.chooseStyleDropDownButton.ShowDropDownArrow = false;
			// 
			// tb4Sep1
			// 
			resources.ApplyResources(this.tb4Sep1, "tb4Sep1");
			this.tb4Sep1.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.tb4Sep1.Name = "tb4Sep1";
			// 
			// tbFontFace
			// 
			resources.ApplyResources(this.tbFontFace, "tbFontFace");
			this.tbFontFace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.tbFontFace.FontName = "Times New Roman";
			this.tbFontFace.Name = "tbFontFace";
			// 
			// tb4Sep2
			// 
			resources.ApplyResources(this.tb4Sep2, "tb4Sep2");
			this.tb4Sep2.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.tb4Sep2.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.tb4Sep2.Name = "tb4Sep2";
			// 
			// tbFontSize
			// 
			resources.ApplyResources(this.tbFontSize, "tbFontSize");
			this.tbFontSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.tbFontSize.FontSize = 8;
			this.tbFontSize.Name = "tbFontSize";
			// 
			// tb4Sep3
			// 
			resources.ApplyResources(this.tb4Sep3, "tb4Sep3");
			this.tb4Sep3.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.tb4Sep3.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.tb4Sep3.Name = "tb4Sep3";
			// 
			// tbFontBold
			// 
			this.tbFontBold.CheckOnClick = true;
			resources.ApplyResources(this.tbFontBold, "tbFontBold");
			this.tbFontBold.Name = "tbFontBold";
			this.tbFontBold.CheckedChanged += TbFontBold_CheckedChanged;
			// 
			// tbFontItalic
			// 
			this.tbFontItalic.CheckOnClick = true;
			resources.ApplyResources(this.tbFontItalic, "tbFontItalic");
			this.tbFontItalic.Name = "tbFontItalic";
			this.tbFontItalic.CheckedChanged += TbFontItalic_CheckedChanged;
			// 
			// tbFontUnderline
			// 
			this.tbFontUnderline.CheckOnClick = true;
			resources.ApplyResources(this.tbFontUnderline, "tbFontUnderline");
			this.tbFontUnderline.Name = "tbFontUnderline";
			this.tbFontUnderline.CheckedChanged += TbFontUnderline_CheckedChanged;
			// 
			// textAlignDropDownButton
			// 
			resources.ApplyResources(this.textAlignDropDownButton, "textAlignDropDownButton");
			this.textAlignDropDownButton.Name = "textAlignDropDownButton";
			this.textAlignDropDownButton.Size = DpiHelper.ScaleSizeToDevice(this.textAlignDropDownButton.Size);
			this.textAlignDropDownButton.ShowDropDownArrow = false;
			// 
			// tb4Sep4
			// 
			resources.ApplyResources(this.tb4Sep4, "tb4Sep4");
			this.tb4Sep4.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.tb4Sep4.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.tb4Sep4.Name = "tb4Sep4";
			// 
			// chooseTextColorDropDownButton
			// 
			resources.ApplyResources(this.chooseTextColorDropDownButton, "chooseTextColorDropDownButton");
			this.chooseTextColorDropDownButton.Name = "chooseTextColorDropDownButton";
			this.chooseTextColorDropDownButton.Size = DpiHelper.ScaleSizeToDevice(this.chooseTextColorDropDownButton.Size);
			this.chooseTextColorDropDownButton.ShowDropDownArrow = false;
			// 
			// tbSep5
			// 
			resources.ApplyResources(this.tbSep5, "tbSep5");
			this.tbSep5.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.tbSep5.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.tbSep5.Name = "tbSep5";
			// 
			// chooseAngleDropDownButton
			// 
			resources.ApplyResources(this.chooseAngleDropDownButton, "chooseAngleDropDownButton");
			this.chooseAngleDropDownButton.Name = "chooseAngleDropDownButton";
			this.chooseAngleDropDownButton.Size = DpiHelper.ScaleSizeToDevice(this.chooseAngleDropDownButton.Size);
			this.chooseAngleDropDownButton.ShowDropDownArrow = false;
			// 
			// labelStyle
			// 
			resources.ApplyResources(this.labelStyle, "labelStyle");
			this.labelStyle.Name = "labelStyle";
			// 
			// ToolBarFont
			// 
			this.Controls.Add(this.toolBarFontStyle);
			this.Controls.Add(this.labelStyle);
			this.Name = "ToolBarFont";
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.toolBarFontStyle.Size = ((System.Drawing.Size)(resources.GetObject("toolBarFontStyle.Size")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.toolBarFontStyle.ResumeLayout(false);
			this.toolBarFontStyle.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Rebuilds the font at the new size and keeps the face, the three style flags, the unit,
		/// the charset and the vertical flag. If construction throws, the previous font is restored
		/// and a message is shown. This handler, like the others that change the font, does nothing
		/// while no FontInfo is attached.
		/// </summary>
		private void TbFontSize_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (font == null) return;
			Font backup = font.Font;
			try
			{
				font.Font = new Font(backup.Name,
					tbFontSize.FontSize,
					(backup.Bold? FontStyle.Bold : 0) |
					(backup.Italic? FontStyle.Italic : 0) |
					(backup.Underline? FontStyle.Underline : 0),
                    backup.Unit,
                    backup.GdiCharSet,
					backup.GdiVerticalFont);
			}
			catch 
			{
				MessageBox.Show(this, strings.UnableNewSizeFont);
				font.Font = backup;
			}
			dropDownChooseStyle.OnObjectChanged();
			toolBarFontStyle.Invalidate();
		}

		/// <summary>
		/// Rebuilds the font under the newly selected face and keeps the current size, the three
		/// style flags, the unit, the charset and the vertical flag. If construction throws, the
		/// previous font is restored.
		/// </summary>
		private void TbFontFace_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (font == null) return;
			Font backup = font.Font;
			try 
			{
				font.Font = new Font(tbFontFace.FontName,
					backup.Size,
					(backup.Bold? FontStyle.Bold : 0) |
					(backup.Italic? FontStyle.Italic : 0) |
					(backup.Underline? FontStyle.Underline : 0),
                    backup.Unit,
                    backup.GdiCharSet,
					backup.GdiVerticalFont);
			}
			catch 
			{
				MessageBox.Show(this, strings.UnableNewFontName);
				font.Font = backup;
			}
			dropDownChooseStyle.OnObjectChanged();
			toolBarFontStyle.Invalidate();
		}

		private void TbFontUnderline_CheckedChanged(object sender, System.EventArgs e)
		{
			if (font == null) return;
			Font backup = font.Font;
			try
			{
				// Only the underline flag comes from the button. Bold and italic are read from the
				// current font, so unchecking underline on a bold, italic, underlined font gives
				// Bold | Italic.
				font.Font = new Font(font.Font.Name,
					font.Font.Size,
					(font.Font.Bold? FontStyle.Bold : 0) |
					(font.Font.Italic? FontStyle.Italic : 0) |
					(tbFontUnderline.Checked? FontStyle.Underline : 0),
                    font.Font.Unit,
                    font.Font.GdiCharSet,
					font.Font.GdiVerticalFont);
			}
			catch 
			{
				MessageBox.Show(this, strings.UnderliningNotPossible);
				font.Font = backup;
			}
			dropDownChooseStyle.OnObjectChanged();
			toolBarFontStyle.Invalidate();
		}

		private void TbFontItalic_CheckedChanged(object sender, System.EventArgs e)
		{
			if (font == null) return;
			Font backup = font.Font;
			try 
			{
				// Only the italic flag comes from the button. Bold and underline are kept from the
				// current font, and the other attributes are copied unchanged.
				font.Font = new Font(font.Font.Name,
					font.Font.Size,
					(font.Font.Bold? FontStyle.Bold : 0) |
					(tbFontItalic.Checked? FontStyle.Italic : 0) |
					(font.Font.Underline? FontStyle.Underline : 0),
                    font.Font.Unit,
                    font.Font.GdiCharSet,
					font.Font.GdiVerticalFont);
			}
			catch 
			{
				MessageBox.Show(this, strings.ItalicNotPossible);
				font.Font = backup;
			}
			dropDownChooseStyle.OnObjectChanged();
			toolBarFontStyle.Invalidate();
		}

		private void TbFontBold_CheckedChanged(object sender, System.EventArgs e)
		{
			if (font == null) return;
			Font backup = font.Font;
			try 
			{
				// Only the bold flag comes from the button. Italic and underline are kept from the
				// current font, as are the face, size, unit, charset and vertical flag.
				font.Font = new Font(font.Font.Name,
					font.Font.Size,
					(tbFontBold.Checked? FontStyle.Bold : 0) |
					(font.Font.Italic? FontStyle.Italic : 0) |
					(font.Font.Underline? FontStyle.Underline : 0),
                    font.Font.Unit,
                    font.Font.GdiCharSet,
					font.Font.GdiVerticalFont);
			}
			catch 
			{
				MessageBox.Show(this, strings.BoldNotPossible);
				font.Font = backup;
			}
			dropDownChooseStyle.OnObjectChanged();
			toolBarFontStyle.Invalidate();
		}

		/// <summary>
		/// Only events raised by this control's own picker are handled. A template that is not a
		/// FontInfo becomes null, and copyStyleFrom then just redraws the toolbar.
		/// </summary>
		private void chooseStyle_StyleChanged(object sender, object templateObject)
		{
			if (sender == dropDownChooseStyle)
				copyStyleFrom(templateObject as FontInfo);
		}

		/// <summary>
		/// Routes a drop-down button to its Picked handler, passing null sender and arguments,
		/// which those handlers never read. Any other button is ignored.
		/// </summary>
		private void handleNewButtonValue(ToolStripDropDownButton button)
		{
			if (button == chooseTextColorDropDownButton)
				TextColor_Picked(null, null);
			else if (button == chooseAngleDropDownButton)
				Angle_Picked(null, null);
			else if (button == textAlignDropDownButton)
				TextAlign_Picked(null, null);
		}

		/// <summary>
		/// Copies the colour from the colour panel into the FontInfo, then notifies the style
		/// picker and redraws the strip.
		/// </summary>
		private void TextColor_Picked(object sender, ColorPickedEventArgs e)
		{
			if (font == null) return;
			font.Color = dropDownChooseTextColor.Color;
			dropDownChooseStyle.OnObjectChanged();
			toolBarFontStyle.Invalidate();
		}

		private void Angle_Picked(object sender, System.EventArgs e)
		{
			if (font == null) return;
			// The angle panel supplies the value that is written to the FontInfo. On display,
			// redisplayObject truncates the stored angle to an int.
			font.Angle = dropDownChooseAngle.Angle;
			dropDownChooseStyle.OnObjectChanged();
			toolBarFontStyle.Invalidate();
		}

		/// <summary>
		/// This handler is guarded by textObject, not by the font. Alignment can therefore still be
		/// set when InitFrom was given a target object but a null FontInfo.
		/// </summary>
		private void TextAlign_Picked(object sender, System.EventArgs e)
		{
			if (textObject != null)
			{
				// The new alignment is written back through reflection onto the object passed to
				// InitFrom.
				textAlignmentProperty.SetValue(textObject, dropDownTextAlign.Alignment, null);
				dropDownChooseStyle.OnObjectChanged();
				toolBarFontStyle.Invalidate();
			}
		}
	}
}
