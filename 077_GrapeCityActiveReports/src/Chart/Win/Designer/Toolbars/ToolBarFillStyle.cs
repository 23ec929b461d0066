// Written from its callers (TitlesPage, LegendItemEditor, WallRangeEditor, WizardTitlesPage and
// ObjectPropertiesPane: the constructors, IsStyleAvailable, AttachObject(Backdrop), DisplayedObject), from the
// ToolBarFillStyle captions and tooltips in Globalization.strings and from its sibling ToolBarLineStyle: a tool
// strip that edits a Backdrop (style, colours, gradient, pattern, picture, picture alignment, alpha), each
// button shown only for the fill styles that use it.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Win.Designer.ToolBtns;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Internal2;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Toolbars
{
	internal class ToolBarFillStyle : UserControl, IDisplayedObjectHost
	{
		private readonly ToolStrip tbarFillStyle = new ToolStrip();

		private readonly Label labelStyle = new Label();

		private readonly ToolStripDropDownButton chooseStyleDropDownButton = new ToolStripDropDownButton();

		private readonly ToolStripDropDownButton fillStyleDropDownButton = new ToolStripDropDownButton();

		private readonly ToolStripDropDownButton color1DropDownButton = new ToolStripDropDownButton();

		private readonly ToolStripDropDownButton color2DropDownButton = new ToolStripDropDownButton();

		private readonly ToolStripDropDownButton gradientDropDownButton = new ToolStripDropDownButton();

		private readonly ToolStripDropDownButton patternDropDownButton = new ToolStripDropDownButton();

		private readonly ToolStripDropDownButton pictureDropDownButton = new ToolStripDropDownButton();

		private readonly ToolStripDropDownButton pictureAlignDropDownButton = new ToolStripDropDownButton();

		private readonly ToolStripDropDownButton alphaDropDownButton = new ToolStripDropDownButton();

		private readonly StylePickerToolBtn dropDownChooseStyle = new StylePickerToolBtn();

		private readonly ChooseFillStyleToolBtn dropDownFillStyle = new ChooseFillStyleToolBtn();

		private readonly ChooseColorToolBtn dropDownColor1 = new ChooseColorToolBtn();

		private readonly ChooseColorToolBtn dropDownColor2 = new ChooseColorToolBtn();

		private readonly ChooseGradientTypeToolBtn dropDownGradient = new ChooseGradientTypeToolBtn();

		private readonly PatternStyleToolBtn dropDownPattern = new PatternStyleToolBtn();

		private readonly ToolStripDropDown dropDownPicture = new ToolStripDropDown();

		private readonly PicturePicker picturePicker = new PicturePicker();

		private readonly PictureAlignToolBtn dropDownPictureAlign = new PictureAlignToolBtn();

		private readonly AlphaToolBtn dropDownAlpha = new AlphaToolBtn();

		private Backdrop currentBackdrop;

		/// <summary>
		/// The GDI+ image shown for the backdrop's picture; the backdrop's picture is replaced only when the picker
		/// holds another image.
		/// </summary>
		private System.Drawing.Image displayedPicture;

		private bool suppressUpdateData;

		public ToolBarFillStyle()
			: this(false)
		{
		}

		public ToolBarFillStyle(bool isStyleAvailable)
		{
			InitializeComponent();
			IsStyleAvailable = isStyleAvailable;
			AttachObject(null);
		}

		public bool IsStyleAvailable
		{
			get { return chooseStyleDropDownButton.Visible; }
			set
			{
				// The caption label and the template button are always shown or hidden together.
				chooseStyleDropDownButton.Visible = labelStyle.Visible = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public object DisplayedObject
		{
			get { return currentBackdrop; }
			set { AttachObject(value as Backdrop); }
		}

		public void AttachObject(Backdrop backdrop)
		{
			// The flag keeps the refresh below from writing the control values back into the backdrop being loaded.
			suppressUpdateData = true;
			currentBackdrop = backdrop;
			tbarFillStyle.Enabled = currentBackdrop != null;
			if (currentBackdrop != null)
			{
				dropDownChooseStyle.ObjectType = backdrop.GetType();
				dropDownChooseStyle.ObjectValue = currentBackdrop;
				redisplayObject();
				dropDownChooseStyle.OnObjectChanged();
			}
			else
			{
				showButtonsFor(BackdropStyle.Transparent);
			}
			tbarFillStyle.Invalidate();
			suppressUpdateData = false;
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			tbarFillStyle.GripStyle = ToolStripGripStyle.Hidden;
			tbarFillStyle.Dock = DockStyle.Fill;
			tbarFillStyle.Renderer = new Dpi.ToolBarRenderer();
			tbarFillStyle.ImageList = new ImageList { ImageSize = new Size(1, 16) };

			chooseStyleDropDownButton.DropDown = dropDownChooseStyle;
			chooseStyleDropDownButton.ShowDropDownArrow = false;
			chooseStyleDropDownButton.ToolTipText = strings.ToolBarFillStyleChooseStyleToolTipText;
			dropDownChooseStyle.StyleChanged += chooseStyle_StyleChanged;

			setUpButton(fillStyleDropDownButton, dropDownFillStyle, strings.ToolBarFillStyleChooseFillStyleToolTipText, 80);
			setUpButton(color1DropDownButton, dropDownColor1, strings.ToolBarFillStyleChooseColor1ToolBtnToolTipText, 40);
			setUpButton(color2DropDownButton, dropDownColor2, strings.ToolBarFillStyleChooseColor2ToolBtnToolTipText, 40);
			setUpButton(gradientDropDownButton, dropDownGradient, strings.ToolBarFillStyleChooseGradientTypeToolTipText, 40);
			setUpButton(patternDropDownButton, dropDownPattern, strings.ToolBarFillStyleChoosePatternToolBtnToolTipText, 40);
			setUpButton(pictureDropDownButton, dropDownPicture, strings.ToolBarFillStyleChoosePictureToolTipText, 40);
			setUpButton(pictureAlignDropDownButton, dropDownPictureAlign, strings.ToolBarFillStyleChoosePicturePutToolTipText, 40);
			setUpButton(alphaDropDownButton, dropDownAlpha, strings.ToolBarFillStyleChooseAlphaLevelToolTipText, 40);
			pictureDropDownButton.Text = strings.ToolBarFillStyleChoosePictureToolTipText;
			dropDownPicture.Items.Add(new ToolStripControlHost(picturePicker));

			dropDownColor1.Control.Picked += (s, e) => valueChanged();
			dropDownColor2.Control.Picked += (s, e) => valueChanged();
			picturePicker.Picked += (s, e) => valueChanged();
			foreach (ToolStripDropDown dropDown in new ToolStripDropDown[] { dropDownFillStyle, dropDownGradient, dropDownPattern, dropDownPicture, dropDownPictureAlign, dropDownAlpha })
			{
				// The list pickers store their value when an item is picked and then close, so the value is read on close.
				dropDown.Closed += (s, e) => valueChanged();
			}

			tbarFillStyle.Items.AddRange(new ToolStripItem[]
			{
				chooseStyleDropDownButton,
				new ToolStripSeparator(),
				fillStyleDropDownButton,
				color1DropDownButton,
				color2DropDownButton,
				gradientDropDownButton,
				patternDropDownButton,
				pictureDropDownButton,
				pictureAlignDropDownButton,
				alphaDropDownButton
			});

			labelStyle.Text = strings.ToolBarFillStyleLabelStyleText;
			labelStyle.Font = DefaultFontFactory.DefaultWinFormsFont;
			labelStyle.AutoSize = true;
			labelStyle.Dock = DockStyle.Left;
			labelStyle.TextAlign = ContentAlignment.MiddleLeft;

			Controls.Add(tbarFillStyle);
			Controls.Add(labelStyle);
			Name = "ToolBarFillStyle";
			Size = new Size(400, 25);
			AutoScaleMode = AutoScaleMode.Dpi;
			ResumeLayout(false);
			PerformLayout();
		}

		private static void setUpButton(ToolStripDropDownButton button, ToolStripDropDown dropDown, string toolTip, int width)
		{
			button.DropDown = dropDown;
			button.AutoSize = false;
			button.Size = Dpi.DpiHelper.ScaleSizeToDevice(new Size(width, 22));
			button.ToolTipText = toolTip;
			button.Font = DefaultFontFactory.DefaultWinFormsFont;
		}

		/// <summary>
		/// Shows the backdrop's values in the buttons, and only the buttons that its fill style uses.
		/// </summary>
		private void redisplayObject()
		{
			dropDownFillStyle.FillStyle = currentBackdrop.Style;
			dropDownColor1.Color = currentBackdrop.Color;
			dropDownColor2.Color = currentBackdrop.Color2;
			dropDownGradient.GradientType = currentBackdrop.Gradient;
			dropDownPattern.HatchStyle = currentBackdrop.Pattern;
			displayedPicture = currentBackdrop.Picture != null ? Dpi.GdiConversions.ToGdiImage(currentBackdrop.Picture) : null;
			picturePicker.Image = displayedPicture;
			dropDownPictureAlign.PictureAlign = currentBackdrop.PictureAlignment;
			dropDownAlpha.AlphaLevel = currentBackdrop.Alpha;
			updateSamples();
			showButtonsFor(currentBackdrop.Style);
		}

		private void updateSamples()
		{
			dropDownFillStyle.SampleColor1 = dropDownGradient.SampleColor1 = dropDownColor1.Color;
			dropDownFillStyle.SampleColor2 = dropDownGradient.SampleColor2 = dropDownColor2.Color;
			dropDownPattern.ForeColor = dropDownColor1.Color;
			dropDownPattern.BackColor = dropDownColor2.Color;
		}

		private void showButtonsFor(BackdropStyle style)
		{
			bool gradient = style == BackdropStyle.Gradient;
			bool pattern = style == BackdropStyle.Pattern;
			bool picture = style == BackdropStyle.Picture;
			bool filled = style != BackdropStyle.Transparent && style != BackdropStyle.None;
			color1DropDownButton.Visible = filled && !picture;
			color2DropDownButton.Visible = gradient || pattern;
			gradientDropDownButton.Visible = gradient;
			patternDropDownButton.Visible = pattern;
			pictureDropDownButton.Visible = picture;
			pictureAlignDropDownButton.Visible = picture;
			alphaDropDownButton.Visible = filled;
		}

		/// <summary>
		/// Stores the values of all buttons into the backdrop after any of them changed.
		/// </summary>
		private void valueChanged()
		{
			if (currentBackdrop == null)
				return;
			if (!suppressUpdateData)
			{
				currentBackdrop.Style = dropDownFillStyle.FillStyle;
				currentBackdrop.Color = dropDownColor1.Color;
				currentBackdrop.Color2 = dropDownColor2.Color;
				currentBackdrop.Gradient = dropDownGradient.GradientType;
				currentBackdrop.Pattern = dropDownPattern.HatchStyle;
				if (picturePicker.Image != displayedPicture)
				{
					displayedPicture = picturePicker.Image;
					currentBackdrop.Picture = displayedPicture != null ? Dpi.GdiConversions.ToChartImage(displayedPicture) : null;
				}
				currentBackdrop.PictureAlignment = dropDownPictureAlign.PictureAlign;
				currentBackdrop.Alpha = dropDownAlpha.AlphaLevel;
			}
			updateSamples();
			showButtonsFor(dropDownFillStyle.FillStyle);
			dropDownChooseStyle.OnObjectChanged();
			tbarFillStyle.Invalidate();
		}

		private void chooseStyle_StyleChanged(object sender, object templateObject)
		{
			Backdrop template = templateObject as Backdrop;
			// Only the toolbar's own template picker may restyle the backdrop.
			if (sender != dropDownChooseStyle || template == null || currentBackdrop == null)
				return;
			currentBackdrop.Style = template.Style;
			currentBackdrop.Color = template.Color;
			currentBackdrop.Color2 = template.Color2;
			currentBackdrop.Gradient = template.Gradient;
			currentBackdrop.Pattern = template.Pattern;
			currentBackdrop.Picture = template.Picture;
			currentBackdrop.PictureAlignment = template.PictureAlignment;
			currentBackdrop.Alpha = template.Alpha;
			AttachObject(currentBackdrop);
		}
	}
}
