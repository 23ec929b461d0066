/*
 * Edits a chart FontInfo, and optionally a text alignment property reached through reflection,
 * from a single tool strip. InitFrom stores the FontInfo and the alignment target, shows or hides
 * the alignment button, and copies the current values into the tools through redisplayObject. Each
 * tool's event handler then writes back into that shared FontInfo and, for face, size and style
 * changes, replaces its Font with a new one. After each edit, the handler calls OnObjectChanged on
 * the style picker and repaints the strip. Picking a preset style copies color, angle and font
 * from the template FontInfo.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Drawing;
using GrapeCity.ActiveReports.Chart.Win.Designer.Controls;
using GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns;
using GrapeCity.ActiveReports.Chart.Win.Internal2;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars
{
	/// <summary>
	/// ToolBarFont has a style-selection area, a set of styling tools,
	/// and an area to display information about the current object.
	/// 
	/// To connect this dialog to a Font (labeled in the tool bar as "Text"), 
	/// call the ToolBarFont.InitFrom() method with the Font as an argument.
	/// 
	/// CAUTION: this tool bar does not automatically update its display when 
	/// the underlying Font properties are changed externally.  For example, you
	/// might change the text color using the "color" dialog and you will not
	/// see this change reflected in the ToolBarFont control.  Another example:
	/// if you use the ToolBarFont control to change the color of text, this takes
	/// effect immediately in any chart control that is manipulating this font.
	/// HOWEVER the new color will not show up in the ToolBarFont control's
	///	display until you click "InitFrom()" again.
	/// </summary>
	internal class ToolBarFont : UserControl, IDisplayedObjectHost
	{
		public ToolBarFont()
			:
			this(false)
		{
		}
		/// <summary>
		/// InitializeComponent must run first, because every later step uses the designer-created
		/// items. A false argument leaves the style tools at whatever visibility the designer
		/// resources gave them.
		/// </summary>
		public ToolBarFont(bool isStyleAvailable)
		{
			InitializeComponent();
			Font = DefaultFontFactory.DefaultWinFormsFont;
			toolBarFontStyle.Font = DefaultFontFactory.DefaultWinFormsFont;
			toolBarFontStyle.Renderer = new Dpi.ToolBarRenderer();
			LocalizeComponent();

			dropDownChooseStyle.ObjectType = typeof(FontInfo);
			// The StyleChanged handler ignores senders other than this picker, so only this
			// picker's style choices are applied.
			dropDownChooseStyle.StyleChanged += new Dpi.ObjectEventHandler(chooseStyle_StyleChanged);		
			// Height is read after the fonts and renderer are set, so the control fits the strip
			// as it will be drawn.
			Height = toolBarFontStyle.Height;
			if (isStyleAvailable)
				IsStyleAvailable = true;

			// The drop-down contents exist already because they are field initializers, and field
			// initializers run before this constructor body.
			dropDownChooseTextColor.Control.Picked += new ItemEventHandler(TextColor_Picked);
			dropDownChooseAngle.Control.Picked += new EventHandler(Angle_Picked);
			dropDownTextAlign.Control.Picked += new EventHandler(TextAlign_Picked);

			tbFontFace.SelectedIndexChanged += new EventHandler(TbFontFace_SelectedIndexChanged);
			tbFontSize.SelectedIndexChanged += new EventHandler(TbFontSize_SelectedIndexChanged);
			// Each drop-down button opens its matching picker control.
			chooseStyleDropDownButton.DropDown = dropDownChooseStyle;
			textAlignDropDownButton.DropDown = dropDownTextAlign;
			chooseAngleDropDownButton.DropDown = dropDownChooseAngle;
			chooseTextColorDropDownButton.DropDown = dropDownChooseTextColor;
		}

		/// <summary>
		/// Gives each tool item its localized tooltip and the shared default font.
		/// </summary>
		private void LocalizeComponent()
		{
			chooseAngleDropDownButton.ToolTipText = strings.ToolBarFontChooseAngleTooltipText;
			chooseAngleDropDownButton.Font = DefaultFontFactory.DefaultWinFormsFont;
			chooseStyleDropDownButton.ToolTipText = strings.ToolBarFontChooseStyleTooltipText;
			chooseStyleDropDownButton.Font = DefaultFontFactory.DefaultWinFormsFont;
			chooseTextColorDropDownButton.ToolTipText = strings.ToolBarFontChooseTextColorTooltipText;
			chooseTextColorDropDownButton.Font = DefaultFontFactory.DefaultWinFormsFont;
			labelStyle.Text = strings.ToolBarFontLabelStyleText;
			labelStyle.Font = DefaultFontFactory.DefaultWinFormsFont;
			tbFontBold.ToolTipText = strings.ToolBarFontBoldTooltipText;
			tbFontBold.Font = DefaultFontFactory.DefaultWinFormsFont;
			tbFontItalic.ToolTipText = strings.ToolBarFontItalicTooltipText;
			tbFontItalic.Font = DefaultFontFactory.DefaultWinFormsFont;
			tbFontUnderline.ToolTipText = strings.ToolBarFontUnderlineTooltipText;
			tbFontUnderline.Font = DefaultFontFactory.DefaultWinFormsFont;
			tbFontSize.ToolTipText = strings.ToolBarFontTbFontSizeTooltipText;
			tbFontSize.Font = DefaultFontFactory.DefaultWinFormsFont;
			tbFontFace.ToolTipText = strings.ToolBarFontTbFontFaceTooltipText;
			tbFontFace.Font = DefaultFontFactory.DefaultWinFormsFont;
			textAlignDropDownButton.ToolTipText = strings.ToolBarFontTbTextAlignTooltipText;
			textAlignDropDownButton.Font = DefaultFontFactory.DefaultWinFormsFont;
		}

		/// <summary>
		/// Set this property to "true" to allow the user
		/// to attach preset style profiles to this object
		/// </summary>
		public bool IsStyleAvailable
		{
			get
			{
				// ToolStripItem.Visible also reports false while the parent strip is not shown, so
				// this can read false after being set to true.
				return chooseStyleDropDownButton.Visible;
			}
			set
			{
				// "Style tool visible"
				chooseStyleDropDownButton.Visible =
					labelStyle.Visible = value;
			}
		}

		/// <summary>
		/// Attach a FontInfo object to this ToolBarFont
		/// </summary>
		/// <param name="font">The object to attach</param>
		public void InitFrom(FontInfo font)
		{
			// Passing no alignment target hides the alignment button.
			InitFrom(font, null, null);
		}
		/// <summary>
		/// Attach a FontInfo and text alignment object to this ToolBarFont
		/// </summary>
		/// <param name="title">The title to attach. Must have non-null Font property.</param>
		public void InitFrom(Title title)
		{

			// The alignment property is found on Title by reflection. A null title detaches the
			// FontInfo and also clears the alignment target.
			if (title != null)
				this.InitFrom(title.Font, title, typeof(Title).GetProperty("Alignment"));
			else
				this.InitFrom((FontInfo)null);
		}
		/// <summary>
		/// Attach a FontInfo and text alignment object to this ToolBarFont
		/// </summary>
		/// <param name="font">The FontInfo to be displayed</param>
		/// <param name="textObject">An object of a type on which the text alignment property is declared. If null, no text alignment
		/// tools are displayed and textAlignProperty is ignored. Otherwise controls are displayed.</param>
		/// <param name="textAlignProperty">The PropertyInfo for the text alignment property</param>
		public void InitFrom(FontInfo font, object textObject, PropertyInfo textAlignProperty)
		{
			// A null font is allowed. It makes every font tool handler a no-op until another
			// InitFrom call.
			this.font = font;

			bool show = 
				textAlignProperty != null && textObject != null;
			
			// Available is compared rather than Visible because Available holds the item's own
			// setting, regardless of whether the strip is shown. Layout is suspended only when
			// that setting actually changes.
			if (textAlignDropDownButton.Available != show) 
			{
				SuspendLayout();
				textAlignDropDownButton.Visible = show;
				ResumeLayout(true);
			}

			if (show)
			{
				this.textObject = textObject;
				textAlignmentProperty = textAlignProperty;
				// The property must return an Alignment, or this cast throws.
				dropDownTextAlign.Alignment = (Alignment) textAlignProperty.GetValue(textObject, null);
			}
			else
			{
				this.textObject = null;
				textAlignmentProperty = null;
			}

			// When font is null, the tools are not refreshed and keep showing the previously
			// attached values.
			if (font != null)
			{
				// The picker receives the object first, then the tools are refreshed, and only
				// then is the picker told that the object changed.
				dropDownChooseStyle.ObjectValue = this.font;
				redisplayObject();
				dropDownChooseStyle.OnObjectChanged();
			}

		}
		/// <summary>
		/// Get or set the object to display.
		/// This object can be null otherwise it must be a FontInfo object 
		/// or the call will be ignored.
		/// </summary>
		/// 
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.DesignerSerializationVisibility(
			 System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public object DisplayedObject
		{
			get
			{
				return font;
			}
			set
			{
				// A value of any other type becomes null through "as". This detaches the current
				// FontInfo and hides the alignment tools.
				InitFrom(value as FontInfo);
			}
		}

		/// <summary>
		/// update tool bar display from  Font properties
		/// </summary>
		private void	redisplayObject()
		{
			// Returning here leaves the tools showing stale values. The font handlers stay inert
			// because they check font too.
			if (font == null)
				return;

			dropDownChooseTextColor.Color = font.Color;
			// The cast truncates toward zero. The same applies to size below: a 10.5-point font
			// shows as 10.
			dropDownChooseAngle.Angle = (int) font.Angle;
			tbFontFace.FontName = font.Font.Name;
			tbFontSize.FontSize = (int) font.Font.Size;
			// Setting Checked raises the CheckedChanged handlers. These rebuild font.Font from the
			// same values the tools now show.
			tbFontBold.Checked = font.Font.Bold;
			tbFontItalic.Checked = font.Font.Italic;
			tbFontUnderline.Checked = font.Font.Underline;

			toolBarFontStyle.Invalidate();
		}

		/// <summary>
		/// Copy style from a FontInfo object to the current FontInfo object
		/// </summary>
		private void copyStyleFrom(FontInfo template)
		{
			// A null template, or no attached FontInfo, changes nothing but still refreshes the
			// display.
			if (template != null && font != null)
			{
				// These are copied one by one, so the attached FontInfo keeps its identity.
				// Anything holding it sees the new style.
				font.Color = template.Color;
				font.Angle = template.Angle;
				
				// The old Font is kept so it can be put back if the Font constructor throws.
				Font f = font.Font;
				try
				{
					// A new Font is built from the template's fields, so the attached FontInfo
					// never shares the template's Font instance.
					font.Font = new Font(template.Font.Name, template.Font.Size, template.Font.Style,
					                     template.Font.Unit, template.Font.GdiCharSet, template.Font.GdiVerticalFont);
				}
				catch
				{
					MessageBox.Show(this, "invalid font!");
					font.Font = f;
				}
			}
			// This refresh runs even when nothing was copied.
			redisplayObject();
			toolBarFontStyle.Invalidate(true);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposing the container releases the components registered with it, such as
			// imageList1.
			if( disposing )
			{
				if(components != null)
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
			this.toolBarFontStyle.ImageList = this.imageList1;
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
			this.chooseStyleDropDownButton.Size = Dpi.DpiHelper.ScaleSizeToDevice(this.chooseStyleDropDownButton.Size);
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
			this.tbFontFace.FontName = "Agency FB";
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
			this.tbFontBold.CheckedChanged += new System.EventHandler(this.TbFontBold_CheckedChanged);
			// 
			// tbFontItalic
			// 
			this.tbFontItalic.CheckOnClick = true;
			resources.ApplyResources(this.tbFontItalic, "tbFontItalic");
			this.tbFontItalic.Name = "tbFontItalic";
			this.tbFontItalic.CheckedChanged += new System.EventHandler(this.TbFontItalic_CheckedChanged);
			// 
			// tbFontUnderline
			// 
			this.tbFontUnderline.CheckOnClick = true;
			resources.ApplyResources(this.tbFontUnderline, "tbFontUnderline");
			this.tbFontUnderline.Name = "tbFontUnderline";
			this.tbFontUnderline.CheckedChanged += new System.EventHandler(this.TbFontUnderline_CheckedChanged);
			// 
			// textAlignDropDownButton
			// 
			resources.ApplyResources(this.textAlignDropDownButton, "textAlignDropDownButton");
			this.textAlignDropDownButton.Name = "textAlignDropDownButton";
			this.textAlignDropDownButton.Size = Dpi.DpiHelper.ScaleSizeToDevice(this.textAlignDropDownButton.Size);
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
			this.chooseTextColorDropDownButton.Size = Dpi.DpiHelper.ScaleSizeToDevice(this.chooseTextColorDropDownButton.Size);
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
			this.chooseAngleDropDownButton.Size = Dpi.DpiHelper.ScaleSizeToDevice(this.chooseAngleDropDownButton.Size);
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
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.toolBarFontStyle.Size = ((System.Drawing.Size)(resources.GetObject("toolBarFontStyle.Size")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.toolBarFontStyle.ResumeLayout(false);
			this.toolBarFontStyle.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		#region handle ToolStrip contols changed events

		private void TbFontSize_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Every tool handler needs a FontInfo attached through InitFrom, and does nothing
			// without one.
			if (font == null)
				return;
			// The current Font is kept so a constructor failure leaves the FontInfo unchanged.
			Font f = font.Font;
			try
			{
				// Only Bold (1), Italic (2) and Underline (4) are rebuilt, matching the FontStyle
				// values. For example, a bold underlined font gives 1 | 4 = 5. Unit, character set
				// and vertical flag carry over from the old Font.
				font.Font = new Font(f.Name, tbFontSize.FontSize,
				                     (FontStyle)((f.Bold ? 0x01 : 0x00) | (f.Italic ? 0x02 : 0x00) | (f.Underline ? 0x04 : 0x00)), f.Unit, f.GdiCharSet, f.GdiVerticalFont);
			}
			catch
			{
				MessageBox.Show(this, "invalid font!");
				font.Font = f;
			}
			// Every successful or restored edit ends the same way: the style picker is notified,
			// then the strip repaints.
			dropDownChooseStyle.OnObjectChanged();
			toolBarFontStyle.Invalidate();
		}

		private void TbFontFace_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (font == null)
				return;
			Font f = font.Font;
			try
			{
				// Only the face changes. Size, style bits, unit and character set come from the
				// current Font.
				font.Font = new Font(tbFontFace.FontName,
				                     f.Size,
				                     (FontStyle)((f.Bold ? 0x01 : 0x00) | (f.Italic ? 0x02 : 0x00) | (f.Underline ? 0x04 : 0x00)), f.Unit, f.GdiCharSet, f.GdiVerticalFont);
			}
			catch
			{
				MessageBox.Show(this, "invalid font!");
				font.Font = f;
			}
			dropDownChooseStyle.OnObjectChanged();
			toolBarFontStyle.Invalidate();
		}

		private void	TbFontUnderline_CheckedChanged(object sender, EventArgs e)
		{
			if (font == null)
				return;
			Font f = font.Font;
			try
			{
				// The underline bit comes from the button and the other bits from the current
				// Font. For example, an italic font with underline checked gives 2 | 4 = 6.
				font.Font = new Font(f.Name, f.Size,
				                     (FontStyle)((f.Bold ? 0x01 : 0x00) | (f.Italic ? 0x02 : 0x00) | (tbFontUnderline.Checked ? 0x04 : 0x00)), f.Unit, f.GdiCharSet, f.GdiVerticalFont);
			}
			catch
			{
				MessageBox.Show(this, "invalid font!");
				font.Font = f;
			}

			dropDownChooseStyle.OnObjectChanged();
			toolBarFontStyle.Invalidate();
		}

		private void	TbFontItalic_CheckedChanged(object sender, EventArgs e)
		{
			if (font == null)
				return;
			Font f = font.Font;
			try
			{
				// The italic bit comes from the button, and bold and underline come from the
				// current Font.
				font.Font = new Font(f.Name, f.Size,
				                     (FontStyle)((f.Bold ? 0x01 : 0x00) | (tbFontItalic.Checked ? 0x02 : 0x00) | (f.Underline ? 0x04 : 0x00)), f.Unit, f.GdiCharSet, f.GdiVerticalFont);
			}
			catch
			{
				MessageBox.Show(this, "invalid font!");
				font.Font = f;
			}
			
			dropDownChooseStyle.OnObjectChanged();
			toolBarFontStyle.Invalidate();
		}

		private void	TbFontBold_CheckedChanged(object sender, EventArgs e)
		{
			if (font == null)
				return;
			Font f = font.Font;
			try
			{
				// The bold bit comes from the button, and italic and underline come from the
				// current Font.
				font.Font = new Font(f.Name, f.Size,
				                     (FontStyle)((tbFontBold.Checked ? 0x01 : 0x00) | (f.Italic ? 0x02 : 0x00) | (f.Underline ? 0x04 : 0x00)), f.Unit, f.GdiCharSet, f.GdiVerticalFont);
			}
			catch
			{
				MessageBox.Show(this, "invalid font!");
				font.Font = f;
			}
			dropDownChooseStyle.OnObjectChanged();
			toolBarFontStyle.Invalidate();
		}

		#endregion

		#region handle StylePickerToolBtn /////////////////////////////////////////////
		private void chooseStyle_StyleChanged(object sender, object templateObject)
		{
			// A template that is not a FontInfo becomes null, so copyStyleFrom then only refreshes
			// the display.
			if (sender == dropDownChooseStyle)
				copyStyleFrom(templateObject as FontInfo);
		}
		#endregion

		#region handle ColorPickerToolBtn /////////////////////////////////////////////

		/// <summary>
		/// Dispatches a drop-down button to its Picked handler with null arguments. This works
		/// because none of the three handlers reads sender or e.
		/// </summary>
		private void handleNewButtonValue(ToolStripDropDownButton button)
		{
			if ((button == chooseTextColorDropDownButton))
			{
				TextColor_Picked(null, null);
			}
			else if ((button == chooseAngleDropDownButton))
			{
				Angle_Picked(null, null);
			}
			else if ((button == textAlignDropDownButton))
			{
				TextAlign_Picked(null, null);
			}
		}

		private void TextColor_Picked(object sender, ColorChangedEventArgs e)
		{
			if (font == null)
				return;
			// The color is taken from the picker control's current value, not from the event
			// arguments.
			font.Color = dropDownChooseTextColor.Color;
			dropDownChooseStyle.OnObjectChanged();
			toolBarFontStyle.Invalidate();
		}
		#endregion

		#region Angle
		private void Angle_Picked(object sender, EventArgs e)
		{
			if (font == null)
				return;
			// The angle is taken from the picker control, so the event arguments play no part.
			font.Angle = dropDownChooseAngle.Angle;
			dropDownChooseStyle.OnObjectChanged();
			toolBarFontStyle.Invalidate();
		}

		private void TextAlign_Picked(object sender, EventArgs e)
		{
			// This checks textObject rather than font, so alignment can be edited while no
			// FontInfo is attached. InitFrom sets textObject and textAlignmentProperty together,
			// so both are non-null here.
			if (textObject != null)
			{
				// The boxed Alignment is written through reflection, so the property's type must
				// accept an Alignment value.
				textAlignmentProperty.SetValue(textObject, dropDownTextAlign.Alignment, null);
				dropDownChooseStyle.OnObjectChanged();
				toolBarFontStyle.Invalidate();
			}
		}
		#endregion
		/// <summary>
		/// Designer-created strip items, in the same order as they were added to toolBarFontStyle.
		/// </summary>
		ToolStrip toolBarFontStyle;
		ToolStripSeparator tb4Sep1;
		FontNameToolBtn tbFontFace;
		ToolStripSeparator tb4Sep2;
		FontSizeToolBtn tbFontSize;
		ToolStripSeparator tb4Sep3;
		ToolStripButton tbFontBold;
		ToolStripButton tbFontItalic;
		ToolStripButton tbFontUnderline;
		ToolStripSeparator tb4Sep4;
		ImageList imageList1;
		System.ComponentModel.IContainer components;
		ToolStripSeparator tbSep5;
		Label labelStyle;
		ToolStripDropDownButton chooseStyleDropDownButton;
		ToolStripDropDownButton textAlignDropDownButton;
		ToolStripDropDownButton chooseAngleDropDownButton;
		ToolStripDropDownButton chooseTextColorDropDownButton;

		#region Fields

		/// <summary>
		/// This is the FontInfo that all handlers edit in place. It is null while nothing is
		/// attached.
		/// </summary>
		private FontInfo font;
		/// <summary>
		/// This is the object whose alignment property is edited. It is set only together with
		/// textAlignmentProperty.
		/// </summary>
		private object textObject;
		private PropertyInfo textAlignmentProperty;

		/// <summary>
		/// The picker controls are created here so the constructor can subscribe to their events
		/// and attach them to the drop-down buttons.
		/// </summary>
		private StylePickerToolBtn dropDownChooseStyle = new StylePickerToolBtn();
		private TextAlignToolBtn dropDownTextAlign = new TextAlignToolBtn();
		private AngleToolBtn dropDownChooseAngle = new AngleToolBtn();
		private ChooseColorToolBtn dropDownChooseTextColor = new ChooseColorToolBtn();

		#endregion
	}
}
