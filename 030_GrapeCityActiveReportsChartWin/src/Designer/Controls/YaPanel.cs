using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Chart.Win.GridSelection;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	/// <summary>
	/// YA Control - Panel.
	/// </summary>
	[Designer(typeof(YaPanelDesigner))]
	internal class YaPanel : ContainerControl
	{
		/// <summary>
		/// Inset in pixels of the expand/collapse arrow from the title bar's top and right edges.
		/// </summary>
		private const int
			EXPAND_IMAGE_BORDER = 4;
		private NodeEventHandler panelStateChangedEvent;
		private int
			titleHeight,
			borderWidth = 1;
		private Color
			startColor = ChartColorTheme.CurrentStartColor,
			endColor = ChartColorTheme.CurrentEndColor,
			borderColor = ChartColorTheme.BorderColor,
			titleColor = Color.Black;
		private LinearGradientMode gradientMode = LinearGradientMode.Vertical;
		private BorderStyle borderStyle;
		private bool
			isExpandable;
		private PanelState state;
		private Font titleFont = DefaultFontFactory.DefaultWinFormsFont;
		private Image imageArrow;
		private IContainer components;

		/// <summary>
		/// Occurs when the control state changed.
		/// </summary>
		[Category("State")]
		[Description("Raised when panel state has changed.")]
		public event NodeEventHandler PanelStateChanged
		{
			add { this.panelStateChangedEvent += value; }
			remove { this.panelStateChangedEvent -= value; }
		}

		public YaPanel()
		{
			InitializeComponent();
			this.Font = DefaultFontFactory.DefaultWinFormsFont;
			// We must set new control style
			SetStyle(ControlStyles.ContainerControl, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true); // supports alpha
			this.TabStop = false;
		}
		
		private void InitializeComponent()
		{
			SuspendLayout();

			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(YaPanel));
			this.imageArrow = this.state.Equals(PanelState.Expanded) ? Resources.aol : Resources.aom;

			ResumeLayout(false);
		}

		/// <summary>
		/// Gets or sets a value indicating whether panel is expandable or not.
		/// </summary>
		[Category("Appearance"), Browsable(true)]
		[Description("Specifies whether panel is expandable or not.")]
		public bool Expandable
		{
			get
			{
				return this.isExpandable;
			}
			set
			{
				if(this.isExpandable != value) 
				{
					this.isExpandable = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets panel current state.
		/// </summary>
		[Browsable(false)]
		public PanelState PanelState
		{
			get
			{
				return this.state;
			}
			set
			{
				if(this.state != value) 
				{
					this.state = value;
					this.UpdateDisplayedState();
				}
			}
		}


		/// <summary>
		/// Gets or sets the text contained in the title bar.
		/// </summary>
		[Category("Title")]
		[Browsable(true)]
		[Description("The text contained in the title bar.")]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				if(this.Text != value)
				{
					// True only when the text switches between empty and non-empty, which is the
					// only change that can add or remove the title bar.
					bool 
						empty = (this.Text == String.Empty) != (value == String.Empty);

					base.Text = value;

					if(empty) this.updateLabelHeight();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets start color for vertical title gradinet
		/// </summary>
		[Category("Title")]
		[Description("The color used at the start of the color gradient displayed as the background of the title bar.")]
		public Color StartColor
		{
			get
			{
				return this.startColor;
			}
			set
			{
				if(this.startColor != value)
				{
					this.startColor = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets end color for vertical title gradinet
		/// </summary>
		[Category("Title")]
		[Description("The color used at the end of the color gradient displayed as the background of the title bar.")]
		public Color EndColor
		{
			get
			{
				return this.endColor;
			}
			set
			{
				if(this.endColor != value)
				{
					this.endColor = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets gradient mode vertical/horizontal
		/// </summary>
		[Category("Title")]
		[Description("The direction of the color gradient displayed as the background of the title bar.")]
		public LinearGradientMode GradientMode
		{
			get
			{
				return this.gradientMode;
			}
			set
			{
				if(this.gradientMode != value)
				{
					this.gradientMode = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the minimum height of the title bar.
		/// </summary>
		[Category("Title")]
		[Description("The height of the border around the panel in pixels.")]
		[DefaultValue(0)]
		public int TitleHeight
		{
			get
			{
				return this.titleHeight;
			}
			set
			{
				if(this.titleHeight != value)
				{
					// Acts as a minimum: the measured caption height wins when larger.
					this.titleHeight = value;
					this.updateLabelHeight();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets a color to draw title text
		/// </summary>
		[Category("Title")]
		[Description("The color to draw title text.")]
		[DefaultValue(0xffffffff)] // White
        public Color TitleColor
		{
			get
			{
				return this.titleColor;
			}
			set
			{
				if(this.titleColor != value)
				{
					this.titleColor = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets a font to draw title text
		/// </summary>
		[Category("Title")]
		[Description("The font to draw title text.")]
        public Font TitleFont
		{
			get
			{
				return this.titleFont;
			}
			set
			{
				if(this.titleFont != value)
				{
					this.titleFont = value;
					this.updateLabelHeight();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the color of the border around the panel.
		/// </summary>
		[Category("Appearance")]
		[Description("The color of the border around the panel.")]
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
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Gets or sets the width of the border around the panel.
		/// </summary>
		[Category("Appearance")]
		[Description("The width of the border around the panel in pixels.")]
		public int BorderWidth
		{
			get 
			{
				return this.borderWidth;
			}
			set
			{
				if(this.borderWidth != value) 
				{
					// Negative widths are ignored silently.
					if (value >= 0)
					{
						this.borderWidth = value;
						PerformLayout(); 
						Invalidate(); 
					}
				}
			}
		}

		private int panelHeight = 0;
		/// <summary>
		/// Gets or sets control's height
		/// </summary>
		[Category("Appearance")]
		[Description("Gets or sets panel's height.")]
		public new int Height
		{
			get
			{
				return base.Height;
			}
			set
			{
				// Remembers the requested height so it can be restored on expand; while collapsed
				// only this stored value changes.
				this.panelHeight = System.Math.Max(0, value);
				// Acceptable only in PanelState.Expanded state
				if(this.state == PanelState.Expanded)
					base.Height = value;
			}
		}

		private int panelTitleHeight = 0;

		/// <summary>
		/// Gets or sets style of the borders the panel.
		/// </summary>
		public new BorderStyle BorderStyle
		{
			get
			{
				return this.borderStyle;
			}
			set
			{
				if(this.borderStyle != value) 
				{
					this.borderStyle = value;
					this.PerformLayout();
					this.Invalidate();
				}
			}
		}

		private void updateLabelHeight()
		{
			int oldPanelTitleHeight = this.panelTitleHeight;
			// No text means no title bar and no clickable area.
			if(this.Text == string.Empty)
				this.panelTitleHeight = 0;
			else
			{
				using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
				{
					Size textSize = g.MeasureString(this.Text, this.TitleFont).ToSize();
					// Four pixels of padding above and below; e.g. a 15-pixel text gives 23,
					// raised to the arrow height plus 8 if that is larger.
					int textHeight = textSize.Height + 4 + 4;
					if (this.imageArrow != null)
						textHeight = System.Math.Max(textHeight, this.imageArrow.Size.Height + 4 + 4);

					// May be the height of a title bar is less of its height of the required show of caption
					textHeight = System.Math.Max(textHeight, this.titleHeight);
					this.panelTitleHeight = textHeight;
				}
			}
			// Re-layout only when the height changed, since DisplayRectangle depends on it.
			if (oldPanelTitleHeight != this.panelTitleHeight)
				this.PerformLayout();
		}

		private void UpdateDisplayedState()
		{
			switch (this.state)
			{
				case PanelState.Expanded:
					// Restores the height remembered by the Height setter or by the last collapse.
					base.Height = panelHeight;
					break;
				case PanelState.Collapsed:
					// Must be saved before shrinking, so expanding returns to the same size.
					panelHeight = this.Height;
					// Collapsed height is the title bar plus top and bottom borders; e.g. title 23
					// with width 1 gives 25.
					base.Height = this.panelTitleHeight + (this.BorderStyle != BorderStyle.None ? 2 * this.BorderWidth : 0);
					break;
			}
			// The arrow is swapped before repainting so the bar shows the new state.
			this.imageArrow = this.state.Equals(PanelState.Expanded) ? Resources.aol : Resources.aom;
			Invalidate();
			OnPanelStateChanged(new PanelStateEventArgs(this));
		}

		/// <summary>
		/// OnPanelStateChanged rises PanelStateChanged event
		/// </summary>
        protected virtual void OnPanelStateChanged(PanelStateEventArgs e)
		{
			if (this.panelStateChangedEvent != null)
				panelStateChangedEvent(this, e);
		}

		/// <summary>
		/// Mouse moving on title refresh cursor form or from hand image.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			bool
				over = this.isExpandable && this.isOverTitle(e.X, e.Y);

            // The cursor is only assigned when it must change, avoiding a reset on every mouse
            // move.
            if ((this.Cursor == Cursors.Hand) ^ over)
				this.Cursor = over ? Cursors.Hand : Cursors.Default;

			base.OnMouseMove(e);
		}

		/// <summary>
		/// Overriden OnMouseUp control's event handler.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			// Toggle state on left button click
			if(e.Button == MouseButtons.Left)
			if(this.isExpandable)
			{
				if (this.isOverTitle(e.X, e.Y))
				{
					// Assigns the field directly rather than through PanelState, so the update
					// below runs exactly once.
					this.state = (this.state == PanelState.Collapsed ? PanelState.Expanded : PanelState.Collapsed);
					UpdateDisplayedState();
				}
			}
		}

		/// <summary>
		/// Indicate to point is over control title
		/// </summary>
		private bool isOverTitle(int x, int y)
		{
			Rectangle titleRectangle = new Rectangle(Point.Empty, Size);
			if(BorderStyle != BorderStyle.None) 
				titleRectangle.Inflate(-BorderWidth, -BorderWidth);

			// The clickable area is only the title bar strip inside the border.
			titleRectangle.Height = (this.Text == String.Empty) ? 0 : this.panelTitleHeight;

			return titleRectangle.Contains(x, y);
		}

		/// <summary>
		/// OnPaint
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (this.BackColor == Color.Transparent)
				base.InvokePaintBackground(this, e);
			else
			{
				using (Brush brush = new SolidBrush(this.BackColor))
				e.Graphics.FillRectangle(brush, e.Graphics.ClipBounds);
			}

			// Draw border only if border style is not none
			Region region = new Region(new Rectangle(Point.Empty, Size));
			// Client area below the title bar, shrunk by the border; it is excluded from the clip
			// so only border and title bar are painted afterwards.
			Rectangle bounds = new Rectangle(0, this.panelTitleHeight, ClientSize.Width, ClientSize.Height - this.panelTitleHeight);

			if (BorderStyle != BorderStyle.None)
				bounds.Inflate(-borderWidth, -borderWidth);

			region.Exclude(bounds);

			e.Graphics.Clip = region;

			Rectangle bordersBounds = new Rectangle(Point.Empty, Size);
			if (BorderStyle != BorderStyle.None)
			using (var borderBrush = new SolidBrush(borderColor))
			{
				// Fills the whole control but, because of the clip, only the border ring and title
				// strip receive the colour.
				e.Graphics.FillRectangle(borderBrush, bordersBounds);

				bordersBounds.Inflate(-BorderWidth, -BorderWidth);
			}

			if(this.Text != String.Empty)
				drawCaption(e.Graphics, bordersBounds);
		}

		/// <summary>
		/// Draw panel caption.
		/// </summary>
		private void drawCaption(System.Drawing.Graphics g, Rectangle rect)
		{
			//label title height must be right
			rect.Height = this.panelTitleHeight;

			//nothing to draw without text or space
			if((this.Text == string.Empty) || (rect.Width  < 1) || (rect.Height < 1))
				return;

			//declare and draw the background
			Brush brush = null;
			if(this.Enabled)
			{
				brush = new LinearGradientBrush(rect, this.startColor, this.endColor, this.gradientMode);
				g.FillRectangle(brush, rect);
			}
			else
			{
				// When disabled the gradient is drawn in grey by zeroing saturation of both end
				// colours.
				ColorAdjuster
					colorStart = new ColorAdjuster(),
					colorEnd = new ColorAdjuster();

				colorStart.CurrentColor = this.startColor;
				colorStart.Saturation = 0f;

				colorEnd.CurrentColor = this.endColor;
				colorEnd.Saturation = 0f;

				brush = new LinearGradientBrush(rect, colorStart.CurrentColor, colorEnd.CurrentColor, this.gradientMode);
				g.FillRectangle(brush, rect);
			}
			if (brush != null)
				brush.Dispose();

			// draw the title text if a font and a visible color are set
			if((TitleFont != null) && (TitleColor != Color.Transparent))
			{
				StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
				format.Alignment = StringAlignment.Near;
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				
				// Disabled text uses ForeColor through the system's disabled style rather than
				// TitleColor.
				if (this.Enabled)
					using (Brush textBrush = new SolidBrush(TitleColor))
						g.DrawString(this.Text, this.TitleFont, textBrush, rect, format);
				else
					ControlPaint.DrawStringDisabled(g, this.Text, this.TitleFont, this.ForeColor, rect, format);
			}

			//if the panel is expandable, we draw the expand/collapse image
			if(this.isExpandable)
			{
				GraphicsUnit
					unit = GraphicsUnit.Display;
				Image
					image = this.state.Equals(PanelState.Expanded) ? Resources.aol : Resources.aom;
                
				//position of the image
				int
					x = rect.Right - image.Size.Width - EXPAND_IMAGE_BORDER,
					y = rect.Top + EXPAND_IMAGE_BORDER;
				//form of the image
				RectangleF
					rectangleF = image.GetBounds(ref unit);
				// The image is drawn at its natural size, from its full bounds, at the computed
				// position.
				Rectangle
					rectangleSrc = new Rectangle(new Point((int)rectangleF.Left, (int)rectangleF.Top), rectangleF.Size.ToSize()),
					rectangleDst = new Rectangle(new Point(x, y), image.Size);

				//and draws him
				g.DrawImage(image, rectangleDst, rectangleSrc, unit);
			}
		}
        
		/// <summary>
		/// Returns current display rectangle to client size.
		/// </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                Size clientSize = ClientSize;
                int yPos = this.panelTitleHeight;
                int border = 0;
                int xPos = 0;

                if(BorderStyle != BorderStyle.None)
                    border = borderWidth;
                yPos += DockPadding.Top;
  
                xPos = DockPadding.Left;
                // Child area lies below the title bar and inside border and dock padding; sizes
                // are clamped to zero for small panels.
                return new Rectangle(xPos + border, yPos + border, System.Math.Max(clientSize.Width - (border * 2) - xPos - DockPadding.Right, 0), System.Math.Max(clientSize.Height - (border * 2) - yPos - DockPadding.Bottom, 0));
            }
        }        
	}
}
