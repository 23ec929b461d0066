/*
 * A container control that paints a bordered panel with a gradient title bar and can collapse to
 * just that title bar when its title is clicked. The title bar height is computed in
 * updateLabelHeight. That height drives painting, title hit-testing, the collapsed height and
 * DisplayRectangle, which places child controls below the title and inside the border. The Height
 * setter records the expanded height in panelHeight. UpdateDisplayedState switches the real height
 * between that value and the title height, then raises PanelStateChanged. Most setters repaint or
 * re-layout only when the value actually changes.
 */
using System;
using GrapeCity.ActiveReports.Chart.Win.Dpi;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Chart.Win.Designer.Controls
{
	using Graphics = System.Drawing.Graphics;
	/// <summary>
	/// YaPanel implementation.
	/// </summary>
	[Designer(typeof(YaPanelDesigner))]
    internal class YaPanel : System.Windows.Forms.ContainerControl
	{
		#region fields
        #region private

        #region display
        /// <summary>
        /// Used only when BorderStyle is not None; the setter ignores negative values.
        /// </summary>
        private int borderWidth = 1;
        private Color startColor = ChartColors.CurrentStartColor;
        private Color endColor = ChartColors.CurrentEndColor;
        private LinearGradientMode gradientMode = LinearGradientMode.Vertical;
        private Color borderColor = ChartColors.BorderColor;
        private Color titleColor = System.Drawing.Color.Black;

        /// <summary>
        /// Lower bound for the computed title bar height; with 0 the measured text and arrow image
        /// decide.
        /// </summary>
        private int titleHeight = 0;
        private Font titleFont = new Font(System.Drawing.FontFamily.GenericSansSerif, 8);
        private bool isExpandable = false;
        #endregion


        #region drawing
        /// <summary>
        /// Acts only as a switch: any value other than None makes the panel paint a solid border of
        /// borderWidth pixels in borderColor.
        /// </summary>
        private System.Windows.Forms.BorderStyle borderStyle = System.Windows.Forms.BorderStyle.None;
        /// <summary>
        /// Gap in pixels between the expand arrow image and the top and right edges of the title
        /// bar.
        /// </summary>
        private const int EXPAND_IMAGE_BORDER = 4;
        #endregion


        #region states
        /// <summary>
        /// Also cast to int to pick the arrow image shown in the title bar.
        /// </summary>
        private PanelState state;
        /// <summary>
        /// Height to restore on expand; it holds the full height while the panel is collapsed.
        /// </summary>
        private int panelHeight;
        #endregion

        #endregion

        #region public
        #region state
        /// <summary>
        /// Raised when panel state has changed.
        /// </summary>
        [System.ComponentModel.Category("State")]
        [Description("Raised when panel state has changed.")]
        public event ItemSelectedHandler PanelStateChanged;
        #endregion

        #region display

        #region title


        /// <summary>
		/// Specifies whether panel is expandable or not.
		/// </summary>
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Browsable(true)]
		[Description("Specifies whether panel is expandable or not.")]
		public bool Expandable
		{
			get { return isExpandable; }
			set
			{
				if (isExpandable != value)
				{
					isExpandable = value;
					Invalidate();
				}
			}
		}
		#endregion		

		/// <summary>
		/// Specifies the current state of the panel.
		/// </summary>
		[Browsable(false)]
		public PanelState PanelState
		{
			get { return state; }
			set
			{
				if( state != value )
				{
					state = value;
					UpdateDisplayedState();
				}
			}
		}

		/// <summary>
		/// The text contained in the title bar.
		/// </summary>
		[Category("Title")]
		[Browsable(true)]
		[Description("The text contained in the title bar.")]
		public override string Text
		{
			get { return base.Text; }
			set
			{
				if( base.Text != value )
				{
					// The title height is recomputed only when the text switches between empty and
					// non-empty, for example "" to "Axis". A change such as "A" to "B" keeps the
					// current title height.
					if( (base.Text == string.Empty) != (value == string.Empty) ){
						base.Text = value;
						updateLabelHeight();
					}
					else
						base.Text = value;
					Invalidate();
				}
			}
		}	

		#region gradient
		/// <summary>
		/// The color used at the start of the color gradient displayed as the background of the title bar.
		/// </summary>
		[Category("Title")]
		[Description("The color used at the start of the color gradient displayed as the background of the title bar.")]
		public Color StartColor
		{
			get { return startColor; }
			set
			{
				if( startColor != value )
				{
					startColor = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// The color used at the end of the color gradient displayed as the background of the title bar.
		/// </summary>
		[Category("Title")]
		[Description("The color used at the end of the color gradient displayed as the background of the title bar.")]
		public Color EndColor
		{
			get { return endColor; }
			set
			{
				if( endColor != value )
				{
					endColor = value;
					Invalidate();
				}
			}
		}
		/// <summary>
		/// The direction of the color gradient displayed as the background of the title bar.
		/// </summary>
		[Category("Title")]
		[Description("The direction of the color gradient displayed as the background of the title bar.")]
		public LinearGradientMode GradientMode
		{
			get { return gradientMode; }
			set
			{
				if( gradientMode != value )
				{
					gradientMode = value;
					Invalidate();
				}
			}
		}
		#endregion

		#region text
		/// <summary>
		/// The minimal height of the title bar in pixels.
		/// </summary>
		[Category("Title")]
		[Description("The height of the border around the panel in pixels.")]
		[DefaultValue(0)]
		public int TitleHeight
		{
			get { return titleHeight; }
			set
			{
				if( titleHeight != value )
				{
					titleHeight = value;
					// TitleHeight is a floor in updateLabelHeight, so the title bar height is
					// recomputed from it.
					updateLabelHeight();
					Invalidate();			
				}
			}
		}

		/// <summary>
		/// The color to draw title text.
		/// </summary>
		[Category("Title")]
		[Description("The color to draw title text.")]
		[DefaultValue(0xFFFFFFFFL)]
		public Color TitleColor
		{
			get { return titleColor; }
			set
			{
				if( titleColor != value )
				{
					titleColor = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// The font to draw title text.
		/// </summary>
		[Category("Title")]
		[Description("The font to draw title text.")]
		public Font TitleFont
		{
			get { return titleFont; }
			set
			{
				if( titleFont != value )
				{
					titleFont = value;
					updateLabelHeight();
					Invalidate();		
				}
			}
		}
		#endregion

		#region border
		/// <summary>
		/// The color of the border around the panel.
		/// </summary>
		[Category("Appearance")]
		[Description("The color of the border around the panel.")]
		public Color BorderColor
		{
			get { return borderColor; }
			set
			{
				if( borderColor != value )
				{
					borderColor = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// The width of the border around the panel in pixels.
		/// </summary>
		[Category("Appearance")]
		[Description("The width of the border around the panel in pixels.")]
		public int BorderWidth
		{
			get { return borderWidth; }
			set
			{
				if( borderWidth != value && value >= 0 )
				{
					borderWidth = value;
					// DisplayRectangle subtracts the border width, so child controls must be laid
					// out again.
					PerformLayout();
					Invalidate();
				}
			}
		}
		#endregion
		#endregion

        #region drawing
        /// <summary>
        /// Gets or sets panel's height.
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
				// While collapsed, only panelHeight is updated; the new value takes effect on the
				// next expand.
				panelHeight = Math.Max(0, value);
				if (state == PanelState.Expanded) base.Height = value;
			}
		}
		/// <summary>
		/// Gets or sets border type for panel.
		/// </summary>
		public System.Windows.Forms.BorderStyle BorderStyle
		{
			get { return borderStyle; }
			set
			{
				if( borderStyle != value )
				{
					borderStyle = value;
					PerformLayout();
					Invalidate();
				}
			}
		}
		#endregion

        #endregion

        #endregion

        /// <summary>
        /// UserPaint, AllPaintingInWmPaint and DoubleBuffer let OnPaint draw everything without
        /// flicker. ResizeRedraw repaints on every resize. SupportsTransparentBackColor permits the
        /// Transparent BackColor that OnPaint handles.
        /// </summary>
        public YaPanel()
		{
			InitializeComponent();			
			this.Font = DefaultFontFactory.DefaultWinFormsFont;
			SetStyle(ControlStyles.ContainerControl, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true); 
			SetStyle(ControlStyles.ResizeRedraw, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			TabStop = false;
		}

		#region Component Designer generated code

        #region private
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Arrow images, indexed by (int)state in drawCaption; their height also sets a floor for
		/// the title bar height.
		/// </summary>
		private System.Windows.Forms.ImageList imageListArrows;
        #endregion

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(YaPanel));
			this.imageListArrows = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			this.imageListArrows.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject(ResourceLoader.LookupData(49315))));
			this.imageListArrows.TransparentColor = System.Drawing.Color.Red;
			this.imageListArrows.Images.SetKeyName(0, "");
			this.imageListArrows.Images.SetKeyName(1, "");
			this.ResumeLayout(false);
		}

		#endregion

        #region private



        /// <summary>
        /// Recomputes panelTitleHeight. Empty text gives 0, so no title bar is shown. Otherwise the
        /// result is the largest of text height + 8, arrow image height + 8 and TitleHeight.
        /// Example: text 13 px, images 16 px, TitleHeight 0 gives max(21, 24, 0) = 24. Layout runs
        /// only if the value changed, since DisplayRectangle depends on it.
        /// </summary>
        private void updateLabelHeight()
		{	
		
			int oldPanelTitleHeight = panelTitleHeight;
			if( Text == string.Empty )
				panelTitleHeight = 0;
			else
			{
				// Screen graphics let the text be measured even before the control's window handle
				// exists.
				using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
				{
					SizeF size = g.MeasureString(Text, TitleFont);
					panelTitleHeight = size.ToSize().Height + 8;
					if (imageListArrows != null)
						panelTitleHeight = Math.Max(panelTitleHeight, imageListArrows.ImageSize.Height + 8);
					panelTitleHeight = Math.Max(panelTitleHeight, titleHeight);
				}
			}
			if(oldPanelTitleHeight != panelTitleHeight)
				PerformLayout();		
		}


		#region drawing
		private int panelTitleHeight;

        /// <summary>
        /// Updates panel height for appropriate mode.
        /// </summary>
        private void UpdateDisplayedState()
        {
            // Collapsed first saves the current height, then shrinks the panel to the title bar
            // plus top and bottom borders. Example: title 24 and border 1 gives 26. Expanded
            // restores the saved height. The event is raised on every call, including other
            // states.
            switch( state )
            {
                case PanelState.Collapsed:
                    panelHeight = base.Height;
                    if (BorderStyle != System.Windows.Forms.BorderStyle.None)
                        base.Height = panelTitleHeight + BorderWidth * 2;
                    else
                        base.Height = panelTitleHeight;
                    break;

                case PanelState.Expanded:
                    base.Height = panelHeight;
                    break;
                default:
                    break;
            }
            Invalidate();
            // Raised after resizing, so handlers see the new height.
            OnPanelStateChanged(new PanelStateEventArgs(this));
		}

		/// <summary>
		/// Raises the <see cref="PanelStateChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="PanelStateEventArgs"/>, that contains the event data.</param>
		virtual protected void OnPanelStateChanged(PanelStateEventArgs e)
		{
			if( PanelStateChanged != null)
				PanelStateChanged(this, e);
		}

		#region mouse events
		/// <summary>
		/// Fires when mouse over the control.
		/// </summary>
		/// <param name="e">
		/// A <see cref="MouseEventArgs"/>, that contains the event data.
		/// </param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			bool overTitle = isOverTitle(e.X, e.Y);
			bool isCursorHand = (isExpandable && overTitle);
			// The cursor is reassigned only when it must change between Hand and Default.
			if ((this.Cursor == Cursors.Hand) ^ isCursorHand)
			{
				this.Cursor = (isCursorHand) ? Cursors.Hand : Cursors.Default;
			}
			base.OnMouseMove(e);
		}

		/// <summary>
		/// Fires when mouse button is released over the control.
		/// </summary>
		/// <param name="e">
		/// A <see cref="MouseEventArgs"/>, that contains the event data.
		/// </param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (isExpandable && e.Button == MouseButtons.Left)
			{
				if (isOverTitle(e.X, e.Y))
				{
					// Any state other than Collapsed becomes Collapsed; the display is then
					// updated and the event raised just as through the PanelState setter.
					state = (state == PanelState.Collapsed) ? PanelState.Expanded : PanelState.Collapsed;
					UpdateDisplayedState();
				}
			}
		}

		/// <summary>
		/// Check whether mouse is over title or not.
		/// </summary>
		/// <param name="x">X-coordinate of mouse.</param>
		/// <param name="y">Y-coordinate of mouse</param>
		/// <returns>
		/// <b>true</b>, if mouse is over title area.
		/// </returns>
		private bool isOverTitle(int x, int y)
		{
			// The title area is the full control inset by the border, cut to the title bar height.
			// Example: border 1, title 24 gives Rectangle(1, 1, w-2, 24), so y from 1 to 24 hits.
			// With empty text the height is 0 and nothing hits.
			Rectangle titleRect = new Rectangle(System.Drawing.Point.Empty, Size);
			if (BorderStyle != System.Windows.Forms.BorderStyle.None)
				titleRect.Inflate(- BorderWidth, - BorderWidth);
			titleRect.Height = ((Text == string.Empty) ? 0 : panelTitleHeight);
			return titleRect.Contains(x, y);
		}
		#endregion

		#region custom painting
		protected override void OnPaint(PaintEventArgs e)
		{
			// A transparent panel asks its parent to paint the background behind it; otherwise the
			// clip area is filled with BackColor.
			if (this.BackColor == Color.Transparent)
				InvokePaintBackground(this, e);
			else
			{
				using (Brush b = new SolidBrush(this.BackColor))
				{
					e.Graphics.FillRectangle(b, e.Graphics.ClipBounds);
				}
			}		
			// The clip keeps only the border and title bar: the content area below the title and
			// inside the border is excluded, so the fills below leave it showing the background.
			Region r = new Region(new Rectangle(System.Drawing.Point.Empty, this.Size));
			Rectangle rect = new Rectangle(0, panelTitleHeight, this.ClientSize.Width, this.ClientSize.Height - panelTitleHeight);
			if (BorderStyle != System.Windows.Forms.BorderStyle.None) rect.Inflate(-borderWidth, -borderWidth);
			r.Exclude(rect);
			e.Graphics.Clip = r;

			// The border is a full-size fill in borderColor; the clip limits it to the edges. The
			// inset rectangle is then the area the caption draws into.
			rect = new Rectangle(System.Drawing.Point.Empty, this.Size);
			if (BorderStyle != System.Windows.Forms.BorderStyle.None)
			{
				using (Brush b = new SolidBrush(borderColor))
				{
					e.Graphics.FillRectangle(b, rect);
					rect.Inflate(-BorderWidth, -BorderWidth);
				}
			}
			if (Text != string.Empty)
				drawCaption(e.Graphics, rect);
		}

		private void drawCaption(Graphics g, Rectangle rect)
		{
			// The caption is confined to the top band of the inset rectangle.
			rect.Height = panelTitleHeight;

			if (Text == string.Empty || rect.Width < 1 || rect.Height < 1) return;

			Brush backBrush = null;
			if (this.Enabled)
			{
				backBrush = new LinearGradientBrush(rect, startColor, endColor, gradientMode);
				g.FillRectangle(backBrush, rect);
			}
			else
			{
				// The disabled title bar is filled with the same start and end colors as the
				// enabled one; only the text drawing differs.
				ColorBlend blue = new ColorBlend { Colors = new[] { startColor }, Positions = new[] { 0f } };
				ColorBlend red = new ColorBlend { Colors = new[] { endColor }, Positions = new[] { 0f } };
				backBrush = new LinearGradientBrush(rect, blue.Colors[0], red.Colors[0], gradientMode);
				g.FillRectangle(backBrush, rect);
			}

			if(backBrush != null)
				backBrush.Dispose();

			if(TitleFont != null && TitleColor != System.Drawing.Color.Transparent)
			{
				// The title stays on one line, vertically centered, and is trimmed with an
				// ellipsis if too wide.
				StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
				format.Alignment = StringAlignment.Near;
				format.LineAlignment = StringAlignment.Center;
				format.Trimming = StringTrimming.EllipsisCharacter;
				if (this.Enabled)
				{
					using (Brush foreBrush = new SolidBrush(TitleColor))
					{
						g.DrawString(Text, TitleFont, foreBrush, rect, format);
					}
				}
				else
				{
					// Disabled text uses the system disabled look based on ForeColor, not
					// TitleColor.
					ControlPaint.DrawStringDisabled(g, Text, TitleFont, this.ForeColor, rect, format);
				}
			}

			if( isExpandable )
			{
				GraphicsUnit units = GraphicsUnit.Display;
				// The arrow sits at the right end of the title bar: rect.Right 200 with a 16 px
				// image gives a left edge at 180 and a top at rect.Top + 4.
				int i_left = rect.Right - imageListArrows.ImageSize.Width - EXPAND_IMAGE_BORDER;
				int i_top = rect.Top + EXPAND_IMAGE_BORDER; 
				// The source bounds of the state's image are mapped onto a destination rectangle
				// of the image list's size.
				RectangleF rct = imageListArrows.Images[(int)state].GetBounds(ref units);
				Rectangle imgRectangle = new Rectangle(	new System.Drawing.Point((int)rct.Left, (int)rct.Top),
					rct.Size.ToSize());
				Rectangle dest_img_rect = new Rectangle(new System.Drawing.Point(i_left, i_top), imageListArrows.ImageSize);
				g.DrawImage(imageListArrows.Images[(int)state], dest_img_rect, imgRectangle, units);
			}
		}
        #endregion

        #endregion

        #endregion

        /// <summary>
        /// The area given to child controls: below the title bar, inside the border and
        /// DockPadding. Example: ClientSize 200x150, title 24, border 1, no padding gives (1, 25,
        /// 198, 124). Width and height are clamped to 0, for example when the panel is collapsed.
        /// </summary>
        public override System.Drawing.Rectangle DisplayRectangle
		{
			get 
			{
				Size size = this.ClientSize;
				int extra = (panelTitleHeight > 0) ? panelTitleHeight : 0;				
				int borderTeam = 0;
				if(BorderStyle != System.Windows.Forms.BorderStyle.None)
					borderTeam = borderWidth;
				extra += this.DockPadding.Top;
				int extraLeft = this.DockPadding.Left;
				return new Rectangle(extraLeft + borderTeam, extra + borderTeam, Math.Max(size.Width - borderTeam * 2 - extraLeft - this.DockPadding.Right, 0),
					Math.Max(size.Height - borderTeam * 2 - extra - this.DockPadding.Bottom, 0));
			}
		}
	}
}
