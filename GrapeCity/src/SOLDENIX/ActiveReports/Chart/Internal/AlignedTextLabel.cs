/*
 * Draws one text string inside its layout bounds, shrinks the font when the container-adjusted
 * minimum size does not fit, and places the text at one of nine alignment positions.
 * GetDefaultSize measures the text with the unscaled label style. DrawContent measures it again
 * with whatever style it ends up using, then moves the centered anchor toward the chosen edges.
 * Vertical only decides which of HorizontalScale and VerticalScale reports 1.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal class AlignedTextLabel : LayoutElement
	{
		private TextLabel2 label;

		private bool vertical;

		private GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment alignment;

		public AlignedTextLabel()
		{
			// The label starts with empty text; Text reads and writes its text directly, and
			// DrawContent resets its style and location on every draw.
			label = new TextLabel2(new GrapeCity.ActiveReports.Chart.Graphics.TextStyle(), clientBounds.Location, string.Empty);
		}

		public bool Vertical
		{
			get
			{
				return vertical;
			}
			set
			{
				vertical = value;
			}
		}

		public string Text
		{
			get
			{
				return label.Text;
			}
			set
			{
				label.Text = value;
			}
		}

		public GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment Alignment
		{
			get
			{
				return alignment;
			}
			set
			{
				alignment = value;
			}
		}

		private static bool IsAnyOf(GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment value, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment first, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment second, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment third)
		{
			return value == first || value == second || value == third;
		}

		protected override void DrawContent(GraphicsStateBase graphics)
		{
			if (((InteractiveElementBase)this).MouseHandler != null)
			{
				graphics.EndDrawing();
			}
			base.DrawContent(graphics);
			if (Text != null && Text.Length != 0)
			{
				LabelStyle2 style = ((StyledElementBase)this).LabelStyle;
				bool fontFailed = false;
				// Starts from MinimumSize at the origin; when there is a container, it adjusts
				// this rectangle by reference before the fit test.
				System.Drawing.RectangleF requiredBounds = new System.Drawing.RectangleF(System.Drawing.PointF.Empty, MinimumSize);
				if (base.Container != null)
				{
					base.Container.__n505f9f60e0b29eaa1a7c9e1d(ref requiredBounds, true);
				}
				// Overruns of up to 3 units in either dimension are tolerated. The replacement
				// style copies only Angle, Color and Font, so the label style's other settings
				// stay at LabelStyle2 defaults while the font is shrunk.
				if (requiredBounds.Width > clientBounds.Width + 3f || requiredBounds.Height > clientBounds.Height + 3f)
				{
					style = new LabelStyle2();
					style.Angle = ((StyledElementBase)this).LabelStyle.Angle;
					style.Color = ((StyledElementBase)this).LabelStyle.Color;
					style.Font = ((StyledElementBase)this).LabelStyle.Font;
					// The +1 keeps the ratio below 1 whenever this branch runs with positive
					// client sizes. Example: client 100x20 and required 149x29 give min(100/150,
					// 20/30) = 0.667, so a 12-point font becomes 8 points.
					float scale = System.Math.Min(clientBounds.Width / (requiredBounds.Width + 1f), clientBounds.Height / (requiredBounds.Height + 1f));
					GrapeCity.ActiveReports.Chart.Drawing.Font font = style.Font;
					if (scale < 1f)
					{
						try
						{
							// OriginalFontName is used when present, and the scaled size never
							// drops below 1.
							style.Font = new GrapeCity.ActiveReports.Chart.Drawing.Font(!string.IsNullOrEmpty(font.OriginalFontName) ? font.OriginalFontName : font.Name, System.Math.Max(font.Size * scale, 1f), font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
						}
						catch
						{
							// If the smaller font cannot be built, the unscaled font is kept and
							// fontFailed stops the text from being drawn; the mouse handler is
							// still drawn.
							style.Font = font;
							fontFailed = true;
						}
					}
				}
				label.TextStyle = style.ToTextStyle();
				label.TextStyle.Anchor = GrapeCity.ActiveReports.Chart.Graphics.TextAnchor.Center;
				System.Drawing.RectangleF textBounds = GeometryUtil.GetQuadBounds(graphics.GetPolygon(label, false));
				System.Drawing.RectangleF bounds = ((PaintableElementBase)this).CurrentBounds;
				System.Drawing.PointF location = new System.Drawing.PointF((float)System.Math.Floor(bounds.Left + bounds.Width / 2f), (float)System.Math.Floor(bounds.Top + bounds.Height / 2f));
				// Anchor is Center, so location is the text's center, and offsetX is how far to
				// move it so the text edge meets the bounds edge. Example: bounds Left 10 and
				// Width 100 with text width 40 give location.X = 60 and offsetX = 30, so Left
				// alignment draws the text from 10 to 50.
				float offsetX = (float)System.Math.Ceiling(bounds.Width / 2f - textBounds.Width / 2f);
				float offsetY = (float)System.Math.Ceiling(bounds.Height / 2f - textBounds.Height / 2f);
				if (IsAnyOf(Alignment, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Left, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomLeft, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopLeft))
				{
					location.X -= offsetX;
				}
				else if (IsAnyOf(Alignment, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Right, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopRight, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomRight))
				{
					location.X += offsetX;
				}
				if (IsAnyOf(Alignment, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Top, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopLeft, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.TopRight))
				{
					location.Y -= offsetY;
				}
				else if (IsAnyOf(Alignment, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.Bottom, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomLeft, GrapeCity.ActiveReports.Rendering.Components.Chart.Items.Alignment.BottomRight))
				{
					location.Y += offsetY;
				}
				label.Location = location;
				if (!fontFailed)
				{
					graphics.DrawObject(label);
				}
			}
			if (((InteractiveElementBase)this).MouseHandler != null)
			{
				graphics.DrawMouseHandler(((InteractiveElementBase)this).MouseHandler);
			}
		}

		/// <summary>
		/// Returns the rounded-up size of the text measured with the unscaled LabelStyle, or 0 by 0
		/// when Text is null or empty.
		/// </summary>
		protected override System.Drawing.SizeF GetDefaultSize(GraphicsStateBase graphics)
		{
			System.Drawing.RectangleF rectangleF = System.Drawing.RectangleF.Empty;
			if (Text != null && Text.Length != 0)
			{
				label.TextStyle = ((StyledElementBase)this).LabelStyle.ToTextStyle();
				rectangleF = GeometryUtil.GetQuadBounds(graphics.GetPolygon(label, false));
			}
			System.Drawing.SizeF size = rectangleF.Size;
			return new System.Drawing.SizeF((float)System.Math.Ceiling(size.Width), (float)System.Math.Ceiling(size.Height));
		}

		/// <summary>
		/// HorizontalScale and VerticalScale always differ: exactly one of them is 1, and Vertical
		/// decides which.
		/// </summary>
		public override float HorizontalScale
		{
			get
			{
				if (!Vertical)
				{
					return 0f;
				}
				return 1f;
			}
		}

		public override float VerticalScale
		{
			get
			{
				if (!Vertical)
				{
					return 1f;
				}
				return 0f;
			}
		}
	}
}
