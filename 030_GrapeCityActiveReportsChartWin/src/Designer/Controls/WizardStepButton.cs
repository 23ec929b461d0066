using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{

	/// <summary>
	/// Controls of this type used to build steps list of Expert window.
	/// </summary>
	[Serializable]
	internal class WizardStepButton : Control
	{
		/// <summary>
		/// Horizontal gap in pixels around the step image and between the image and the text.
		/// </summary>
		private const int IMG_DX = 2;

		// Container for this control.
		private System.ComponentModel.Container components = null;

		// Control image
		private Image image;
		// Is control selected
		private bool isSelected = false;
		// Is mouse over control.
		private bool isHovering = false;

		// Titles of this control. Right now we support 2 titles. If property of title is changed we must redraw control
		private StepTitle[] titles = new StepTitle[2];

		// Indicate which borders we have to draw
		private BordersSet bordersSet = BordersSet.All;

		// Indicate use internal system colors or nonstandard colors
		private bool isAutoColors = true;

		// Nonstandard border color
		private Color borderColor = Color.Black;

		// Nonstandard gradient color
		private Color backColor2 = Color.White;

		/// <summary>
		/// Crates a new instance of the WizardStepButton class.
		/// </summary>
		public WizardStepButton()
		{
			// Initial component initialization
			this.InitializeComponent();

			// Font and text properties are theese
			this.Font = DefaultFontFactory.DefaultWinFormsFont;

			// Define right style to redraw faster.
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);

			// Initialize standard titles
			this.Title = new StepTitle();
			// Both title slots must be filled here because drawText reads Text and Font from each
			// without null checks.
			this.SubTitle = new StepTitle();
		}

		/// <summary>
		/// Gets or sets border color of control.
		/// </summary>
		[DefaultValue("Black")]
		public Color BorderColor
		{
			get 
			{ 
				return this.borderColor; 
			}
			set
			{
				if(this.borderColor != value)
				{
					this.borderColor = value;
					// With automatic colours on, this colour is not painted, so no repaint is
					// needed.
					if(!isAutoColors)
						Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets color of background.
		/// </summary>
		[DefaultValue("White")]
		public Color BackColor2
		{
			get { return this.backColor2; }
			set
			{
				if(this.backColor2 != value)
				{
					this.backColor2 = value;
					if(!isAutoColors)
						Invalidate();
				}
			}
		}

		/// <summary>
		/// Indicates autocoloring based on system colors.
		/// </summary>
		[DefaultValue(true)]
		public bool IsAutoColors
		{
			get { return this.isAutoColors; }
			set
			{
				if(this.isAutoColors != value)
				{
					this.isAutoColors = value;
					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating that control is selected.
		/// </summary>
		[DefaultValue(false)]
		public bool IsSelected
		{
			get { return this.isSelected; }
			set
			{
				if(this.isSelected != value)
				{
					this.isSelected = value;
					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets ot sets borders which we are to draw.
		/// </summary>
		[DefaultValue(BordersSet.All)]
		public BordersSet BordersSet
		{
			get
			{ 
				return this.bordersSet; 
			}
			set
			{
				if(this.bordersSet != value)
				{
					this.bordersSet = value;
					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}

		/// <summary>
		/// Indicate mouse moving over this control and redraw it.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove (e);
			if(!isHovering)
			{
				isHovering = true;
				this.Invalidate();
			}
		}

		/// <summary>
		/// Mouse leaved this control and we need to redraw control.
		/// </summary>
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			if(isHovering)
			{
				isHovering = false;
				Invalidate();
			}
		}

		/// <summary>
		/// Paint controls and store offset of drawing text.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
			// Get current colors form palette
			Color color1 = isSelected ? (isHovering ? ChartColorTheme.HotStartColor : ChartColorTheme.HotEndColor) : isHovering ? ChartColorTheme.HotEndColor : ChartColorTheme.NormalEndColor;
			// Selection swaps the gradient ends, and hover switches to the hot palette; a selected
			// button under the mouse uses both hot colours in reverse order.
			Color color2 = isSelected ? (isHovering ? ChartColorTheme.HotEndColor : ChartColorTheme.HotStartColor) : isHovering ? ChartColorTheme.HotStartColor : ChartColorTheme.NormalStartColor;
			Color borderColor = ChartColorTheme.BorderColor;
			// If we have no auto colors then redefine all
			if(!isAutoColors)
			{
				color1 = BackColor;
				color2 = BackColor2;
				borderColor = BorderColor;
			}

			// Fill background with gradient
			using (Brush gradient = new LinearGradientBrush (ClientRectangle, color2, color1, LinearGradientMode.Vertical))
				pe.Graphics.FillRectangle(gradient, ClientRectangle);

			// Draw image and offset text by image.
			int leftOffset = 0;
			drawImage(pe, ref leftOffset);
			leftOffset += IMG_DX;

			// Draw control text with horizontal offset to draw it after image.
			drawText(pe, leftOffset);

			// Draw all needed borders
			if(BordersSet != BordersSet.None)
			{
				using (Pen border = new Pen (borderColor))
				{
					var rect = this.ClientRectangle;
					// Shrinking by one keeps the right and bottom edges of the pen stroke inside
					// the client area.
					rect.Width --;
					rect.Height --;
					// Any set other than None or All draws only the top edge.
					if (BordersSet == BordersSet.All)
						pe.Graphics.DrawRectangle (border, rect);
					else
						pe.Graphics.DrawLine (border, rect.Location, new Point(rect.Right, rect.Top));
				}
			}

			// This must be done to draw all another stuff
			base.OnPaint(pe);
		}

		private void drawImage(PaintEventArgs pe, ref int leftOffset)
		{
			// Draw image if We have it
			if(image != null)
			{
				// Image must be visible
				if(image.Width > 0)
				{
					// The image is drawn only when it fits with two pixels on each side; otherwise
					// the text starts at the left edge plus IMG_DX.
					if(Bounds.Width >= 2 + 2 + image.Width)
					{
						if(image.Height > 0)
						{
							if(Bounds.Height >= 2 + 2 + image.Height)
							{
								Rectangle bounds = Bounds;
								int imgX = IMG_DX;
								// Centred vertically; for example a 24-pixel image in a 40-pixel
								// button sits at y = 8.
								int imgY = (bounds.Height - image.Height) / 2;
								Rectangle imageBounds = new Rectangle(imgX, imgY, image.Width, image.Height);

								// Net effect is image width plus one gap, e.g. 16 + 2 = 18;
								// OnPaint then adds another gap, so text starts at 20.
								leftOffset += image.Width + IMG_DX * 2 - IMG_DX;

								ImageAttributes effects = null;
								pe.Graphics.DrawImage(image, imageBounds, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, effects);
							}
						}
					}
				}
			}
		}

		private void drawText(PaintEventArgs pe, int leftOffset)
		{
			// Calculate total height of all visible titles
			int totalHeight = 0;
			int lastVisible = -1;
			for(int i = 0; i < this.titles.Length; i++)
			{
				// Empty titles take no space and are skipped when stacking.
				if(titles[i].Text != String.Empty)
				{
                    // Each line gets two pixels of spacing above the rounded-up font height.
                    int itemHeight = 2 + (int)Math.Ceiling(titles[i].Font.GetHeight(pe.Graphics));
                    // Title is too height to show
					if(totalHeight + itemHeight > Bounds.Height + 2 + 2)
						break;
					totalHeight += itemHeight;
					lastVisible = i;
				}
			}

			// Define format of drawn text
			StringFormat fmt = new StringFormat ();
			fmt.Alignment = fmt.LineAlignment = StringAlignment.Near;
			fmt.Trimming = StringTrimming.EllipsisCharacter;
			if(RightToLeft == RightToLeft.Yes)
				fmt.FormatFlags |= StringFormatFlags.DirectionRightToLeft;

			// Vertically centres the block of visible titles; the width leaves a two-pixel right
			// margin.
			Rectangle rect = new Rectangle(leftOffset, (Bounds.Height - totalHeight + 2) / 2, Bounds.Width - leftOffset - 2, 0);

			//Redraw titles
			for(int i = 0; i <= lastVisible; i++)
			{
				StepTitle title = titles[i];

				if(title.Text != String.Empty)
				{
					// Truncates the height here while the measuring pass rounded up, so drawn
					// lines can be a pixel shorter than reserved.
					rect.Height = 2 + (int)title.Font.GetHeight(pe.Graphics);
					using(Brush brush = new SolidBrush(title.Color))
						pe.Graphics.DrawString(title.Text, title.Font, brush, rect, fmt);
					rect.Y += rect.Height;
				}
			}
		}

		/// <summary>
		/// Gets or sets step image.
		/// </summary>
		public Image Image
		{
			get { return image; }
			set
			{
				if(image != value)
				{
					image = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets title of control.s
		/// </summary>
		public StepTitle Title
		{
			get { return this.titles[0]; }
			set
			{
				this.titles[0] = value;
				// The new title is bound to this control so its later changes repaint the button;
				// a null value throws here.
				this.titles[0].SetOwner(this);
			}
		}

		/// <summary>
		/// Gets or sets subtitle of control.
		/// </summary>
		public StepTitle SubTitle
		{
			get { return this.titles[1]; }
			set 
			{
				this.titles[1] = value;
				this.titles[1].SetOwner(this);
			}
		}
	}
}
