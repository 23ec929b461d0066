/// <summary>
/// This class inherits Panel and provides the ability to define 
/// a background gradient and also give rounded corners to the panel.
/// </summary>
namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{

	internal class GradientPanel2 : System.Windows.Forms.Panel
	{
		/// <summary>
		/// CornerCurveMode enumeration is a FlagsAttribute 
		/// which specifies which corners will be curved.
		/// </summary>
		[System.FlagsAttribute]
		public enum CornerCurveMode
		{
			None = 0,
			TopLeft = 1,
			TopRight = 2,
			BottomLeft = 4,
			BottomRight = 8,
			All = 15
		}

		private System.Drawing.Drawing2D.LinearGradientMode gradientMode;
		private System.Windows.Forms.BorderStyle borderStyle = System.Windows.Forms.BorderStyle.None;
		/// <summary>
		/// BackColor is the main display color if GradientMode is None
		/// </summary>
		[System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Window"), System.ComponentModel.Category("Appearance")]
		public override System.Drawing.Color BackColor
		{
			get
			{
				return this.backColor;
			}
			set
			{
				this.backColor = value;
				// Redraw happens only in design mode; at run time a change shows on the next
				// repaint.
				if (this.DesignMode == true)
				{
					Invalidate();
				}
			}
		}

		private System.Drawing.Color backColor = System.Drawing.SystemColors.Window;
		/// <summary>
		/// EndColor sets an option secondary color which is used
		/// to blend with BackColor to make a gradient effect.
		/// </summary>
		[System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Window"), System.ComponentModel.Category("Appearance")]
		public System.Drawing.Color EndColor
		{
			get
			{
				return this.endColor;
			}
			set
			{
				this.endColor = value;
				if (this.DesignMode == true)
				{
					Invalidate();
				}
			}
		}

		private System.Drawing.Color endColor = System.Drawing.SystemColors.Window;
		/// <summary>
		/// GradientMode is how the point color is picked up in the
		/// gradient array
		/// </summary>
		[System.ComponentModel.Category("Appearance")]
		public System.Drawing.Drawing2D.LinearGradientMode GradientMode
		{
			get
			{
				return this.gradientMode;
			}
			set
			{
				this.gradientMode = value;
				if (this.DesignMode == true)
				{
					Invalidate();
				}
			}
		}

		/// <summary>
		/// BorderStyle can be FixedSingle or None
		/// </summary>
		[System.ComponentModel.DefaultValue(typeof(System.Windows.Forms.BorderStyle), "None"), System.ComponentModel.Category("Appearance")]
		public new System.Windows.Forms.BorderStyle BorderStyle
		{
			get
			{
				return this.borderStyle;
			}
			set
			{
				this.borderStyle = value;
				if (this.DesignMode == true)
				{
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Sets the border color of the panel, it is used when 
		/// BorderStyle is FixedSingle
		/// </summary>
		[System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "WindowFrame"), System.ComponentModel.Category("Appearance")]
		public System.Drawing.Color BorderColor
		{
			get
			{
				return this.borderColor;
			}
			set
			{
				this.borderColor = value;
				if (this.DesignMode == true)
				{
					Invalidate();
				}
			}
		}

		private System.Drawing.Color borderColor = System.Drawing.SystemColors.WindowFrame;
		/// <summary>
		/// Sets the width of the panel border
		/// </summary>
		[System.ComponentModel.DefaultValue(typeof(int), "1"), System.ComponentModel.Category("Appearance")]
		public int BorderWidth
		{
			get
			{
				return this.borderWidth;
			}
			set
			{
				this.borderWidth = value;
				if (this.DesignMode == true)
				{
					Invalidate();
				}
			}
		}

		private int borderWidth = 1;
		private int radius = 0;
		/// <summary>
		/// Specifies the desired height and width of the 
		/// corner, in pixels.
		/// </summary>
		[System.ComponentModel.DefaultValue(typeof(int), "0"), System.ComponentModel.Category("Appearance")]
		public int CornerRadius
		{
			get
			{
				return this.radius;
			}
			set
			{
				this.radius = value;
				if (this.DesignMode == true)
				{
					Invalidate();
				}
			}
		}

		private CornerCurveMode cornerCurve = CornerCurveMode.All;
		/// <summary>
		/// Specifies which corner is curved.
		/// </summary>
		[System.ComponentModel.DefaultValue(typeof(CornerCurveMode), "All"), System.ComponentModel.Category("Appearance")]
		public GradientPanel2.CornerCurveMode CornerCurve
		{
			get
			{
				return this.cornerCurve;
			}
			set
			{
				this.cornerCurve = value;
				if (this.DesignMode == true)
				{
					Invalidate();
				}
			}
		}

		/// <summary>
		/// It will return the curve radius according to
		/// current panel size
		/// </summary>
		private int EffectiveCornerRadius
		{
			get
			{
				int cornerRadius = 0;
				// With no corner selected the radius is 0, which makes CreateBorderPath fall back
				// to a plain rectangle.
				if (this.cornerCurve != CornerCurveMode.None)
				{
					// Width / 2 is integer division, so the clamp already rounds down; e.g. a
					// 25-pixel-wide panel caps the radius at 12.
					if (this.radius > this.ClientRectangle.Width / 2)
					{
						cornerRadius = FloorToInt(this.ClientRectangle.Width / 2);
					}
					else
					{
						cornerRadius = this.radius;
					}

					// The radius is clamped against both halves so two opposite arcs of diameter
					// 2*radius never overlap; e.g. 100x30 with radius 20 gives 15.
					if (cornerRadius > this.ClientRectangle.Height / 2)
					{
						cornerRadius = FloorToInt(this.ClientRectangle.Height / 2);
					}
				}
				else
				{
					cornerRadius = 0;
				}

				return cornerRadius;
			}
		}

		/// <summary>
		/// Creates the object with a defaut value.
		/// </summary>
		public GradientPanel2()
		{
			// Styles must be set before the defaults so that the transparent BackColor is accepted
			// by SupportsTransparentBackColor.
			InitializeStyles();
			InitializeDefaults();

		}

		/// <summary>
		/// Sets this control for double-buffering.
		/// </summary>
		private void InitializeStyles()
		{
			this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
			this.SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
		}

		/// <summary>
		/// Default Panel Properties
		/// </summary>
		private void InitializeDefaults()
		{
			this.SuspendLayout();

			// The default is Transparent even though the DefaultValue attribute says Window, so
			// the designer will serialize this value.
			BackColor = System.Drawing.Color.Transparent;
			BorderStyle = System.Windows.Forms.BorderStyle.None;

			this.ResumeLayout(false);
		}

		/// <summary>
		/// Uses the graphics object to draw the required
		/// gradient as background of the panel.
		/// note: Assumes double buffered rendering.
		/// </summary>
		/// <param name="pe"></param>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pe)
		{
			// The parent's colour is painted first so the areas outside rounded corners look
			// transparent; this assumes a parent exists when painting.
			using (System.Drawing.Brush clearBrush = new System.Drawing.SolidBrush(this.Parent.BackColor))
			{
				pe.Graphics.FillRectangle(clearBrush, pe.ClipRectangle);
			}

			pe.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			System.Drawing.Rectangle rc = this.ClientRectangle; //Background rectangle area
			// A zero-sized rectangle would make the LinearGradientBrush constructor throw, so each
			// zero dimension is widened to 1.
			if (this.ClientRectangle.Width == 0)
			{
				rc.Width += 1;
			}
			if (this.ClientRectangle.Height == 0)
			{
				rc.Height += 1;
			}

			// Equal colours force a vertical gradient, and the stored GradientMode is overwritten
			// as a side effect of painting.
			if (this.backColor == this.endColor)
			{
				this.gradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			}

			//Draw the gradient

			using (System.Drawing.Drawing2D.GraphicsPath path1 = CreateBorderPath())
			{
				using (System.Drawing.Drawing2D.LinearGradientBrush brush1 = new System.Drawing.Drawing2D.LinearGradientBrush(rc, this.backColor, this.endColor, this.gradientMode))
				{
					pe.Graphics.FillPath(brush1, path1);
				}

				switch (borderStyle)
				{
					case System.Windows.Forms.BorderStyle.FixedSingle:
						using (System.Drawing.Pen pen = new System.Drawing.Pen(this.borderColor, this.borderWidth))
						{
							pe.Graphics.DrawPath(pen, path1);
						}
						break;

					// Fixed3D uses a rectangular path plus bevel lines drawn over the fill instead
					// of stroking the path.
					case System.Windows.Forms.BorderStyle.Fixed3D:
						DrawBevel(pe.Graphics, this.ClientRectangle);
						break;
				}

			}
		}

		/// <summary>
		/// Gets the rounded corner graphics path depending
		/// on curvemode selected
		/// </summary>
		protected System.Drawing.Drawing2D.GraphicsPath CreateBorderPath()
		{
			System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();

			// A bevel border is always square, so CornerCurve and CornerRadius are ignored for
			// Fixed3D.
			if (this.borderStyle == System.Windows.Forms.BorderStyle.Fixed3D)
			{
				path.AddRectangle(this.ClientRectangle);
			}
			else
			{
				try
				{
					int cornerRadius = 0;

					System.Drawing.Rectangle rect = this.ClientRectangle;
					int halfBorder = 0;

					switch (borderStyle)
					{
						case System.Windows.Forms.BorderStyle.FixedSingle:
							// Half the pen width is inset so a wide border stroked on the path
							// stays inside the client area; e.g. width 5 gives an inset of 2.
							if (this.borderWidth > 1)
							{
								halfBorder = FloorToInt(this.borderWidth / 2);
							}
							cornerRadius = EffectiveCornerRadius;
							break;

						case System.Windows.Forms.BorderStyle.Fixed3D:
						case System.Windows.Forms.BorderStyle.None:
							cornerRadius = EffectiveCornerRadius;
							break;
					}

					// if no round corner required just return rectangle graphics path
					if (cornerRadius == 0)
					{
						rect.Inflate(-halfBorder, -halfBorder);
						path.AddRectangle(rect);
						return path;
					}
					else
					{

						//Actual width and height of the next internal rectangle
						//with extra border
						int intWidth = rect.Width - halfBorder - 1;
						int intHeight = rect.Height - halfBorder - 1;

						int penWidth = 1;

						// top right arc
						if ((this.cornerCurve & CornerCurveMode.TopRight) == CornerCurveMode.TopRight)
						{
							penWidth = cornerRadius * 2;
						}
						else
						{
							penWidth = 1;
						}

						// The arcs run clockwise from 270 degrees (top right), and CloseFigure
						// joins the last arc back to the first.
						path.AddArc(intWidth - penWidth, halfBorder, penWidth, penWidth, 270, 90);

						// bottom right
						if ((this.cornerCurve & CornerCurveMode.BottomRight) == CornerCurveMode.BottomRight)
						{
							penWidth = cornerRadius * 2;
						}
						else
						{
							penWidth = 1;
						}

						path.AddArc(intWidth - penWidth, intHeight - penWidth, penWidth, penWidth, 0, 90);

						// bottom left
						if ((this.cornerCurve & CornerCurveMode.BottomLeft) == CornerCurveMode.BottomLeft)
						{
							penWidth = cornerRadius * 2;
						}
						else
						{
							penWidth = 1;
						}

						path.AddArc(halfBorder, intHeight - penWidth, penWidth, penWidth, 90, 90);

						// top left
						if ((this.cornerCurve & CornerCurveMode.TopLeft) == CornerCurveMode.TopLeft)
						{
							penWidth = cornerRadius * 2;
						}
						else
						{
							penWidth = 1;
						}

						path.AddArc(halfBorder, halfBorder, penWidth, penWidth, 180, 90);
						path.CloseFigure();
					}
				}
				catch (System.Exception)
				{  // making sure no exception occur at all cost
					path.AddRectangle(this.ClientRectangle);
				}
			}

			return path;
		}
		/// <summary>
		/// Draws borders in style defined in BorderStyle.Fixed3D
		/// </summary>
		/// <param name="g"></param>
		/// <param name="r"></param>
		public void DrawBevel(System.Drawing.Graphics g, System.Drawing.Rectangle r)
		{
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			g.DrawLine(System.Drawing.SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Y);
			g.DrawLine(System.Drawing.SystemPens.ControlDark, r.X, r.Y, r.X, r.Height - 1);
			g.DrawLine(System.Drawing.SystemPens.ControlDarkDark, r.X + 1, r.Y + 1, r.Width - 1, r.Y + 1);
			g.DrawLine(System.Drawing.SystemPens.ControlDarkDark, r.X + 1, r.Y + 1, r.X + 1, r.Height - 1);

			g.DrawLine(System.Drawing.SystemPens.ControlLight, r.X + 1, r.Height - 2, r.Width - 2, r.Height - 2);
			g.DrawLine(System.Drawing.SystemPens.ControlLight, r.Width - 2, r.Y + 1, r.Width - 2, r.Height - 2);

			g.DrawLine(System.Drawing.SystemPens.ControlLightLight, r.X, r.Height - 1, r.Width - 1, r.Height - 1);
			g.DrawLine(System.Drawing.SystemPens.ControlLightLight, r.Width - 1, r.Y, r.Width - 1, r.Height - 1);
		}

		/// <summary>
		/// Gets the largest integer not greater than the double.
		/// e.g. 2.8 and 2.4 will both give 2.
		/// </summary>
		/// <param name="dbl"></param>
		/// <returns></returns>
		private int FloorToInt(double dbl)
		{
			return decimal.ToInt32(decimal.Floor(decimal.Parse(dbl.ToString())));
		}
	}
}
