namespace GrapeCity.ActiveReports.Chart.Internal;

using System;
using System.Drawing;

using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

/// <summary>
/// Element that draws a border line and, when a margin is set, a shadow along its right and bottom edges.
/// </summary>
internal class LineBorderElement: BoundsElement
{
	private int margin;
	private Line borderLine = new Line(Color.Black, 0);
	private Color fillColor = Color.Black;
	private bool isVisible = true;

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="line"><see cref="Line">Line</see></param>
	/// <param name="margin"><see cref="int">int</see></param>
	public LineBorderElement(Line line, int margin)
	{
		this.BorderLine = line;
		this.Margin = margin;
	}

	/// <summary>
	/// Constructor.
	/// </summary>
	/// <param name="color"><see cref="Color">Color</see></param>
	/// <param name="weight"><see cref="int">int</see></param>
	public LineBorderElement(Color color, int weight) : this(new Line(color, weight), 0)
	{
	}

	/// <summary>
	/// Constructor.
	/// </summary>
	public LineBorderElement() : this(new Line(Color.Black, 0), 0)
	{
	}

	/// <summary>
	/// Gets or sets the border line.
	/// </summary>
	public Line BorderLine
	{
		get
		{
			return borderLine;
		}

		set
		{
			borderLine = value;
		}
	}

	/// <summary>
	/// Gets or sets the margin.
	/// </summary>
	public int Margin
	{
		get
		{
			return margin;
		}

		set
		{
			// Negative margins are stored as zero so the shadow and size changes stay
			// one-directional.
			margin = System.Math.Max(0, value);
		}
	}

	/// <summary>
	/// Gets whether the element is visible.
	/// </summary>
	public bool IsVisible
	{
		get
		{
			return isVisible;
		}
	}

	public Color FillColor
	{
		get
		{
			return fillColor;
		}

		set
		{
			fillColor = value;
		}
	}

	/// <summary>
	/// Shrinks or enlarges the rectangle by the border line's weight and the margin.
	/// </summary>
	/// <param name="bounds"><see cref="RectangleF">RectangleF</see></param>
	/// <param name="shrink"><see cref="bool">bool</see></param>
	public override void AdjustBounds(ref RectangleF bounds, bool shrink)
	{
		int sign = shrink ? -1 : 1;
		if (BorderLine != null && BorderLine.Style != LineStyle.None && BorderLine.Weight > 0)
		{
			// Inflate applies to each side, so a weight of 2 changes width and height by 4.
			float inflate = BorderLine.Weight * sign;
			bounds.Inflate(inflate, inflate);
			// Shrinking past zero clamps to an empty size rather than a negative one.
			if (bounds.Width < 0)
			{
				bounds.Width = 0;
			}

			if (bounds.Height < 0)
			{
				bounds.Height = 0;
			}
		}

		float width = bounds.Width + (margin * sign);
		float height = bounds.Height + (margin * sign);
		// Records whether the content still has room; DrawContent uses this to decide on the inset
		// and shadow.
		isVisible = width > 0 && height > 0;
		// The margin is applied only to width and height, reserving room on the right and bottom
		// for the shadow.
		if (isVisible && margin > 0)
		{
			bounds.Width = width;
			bounds.Height = height;
		}
	}

	/// <summary>
	/// Draw the border and its shadow.
	/// </summary>
	protected override void DrawContent(GraphicsStateBase graphics)
	{
		Line border = BorderLine;
		if (border != null && BorderLine.Style != LineStyle.None && BorderLine.Weight > 0)
		{
			Backdrop fill = new Backdrop(Color.Transparent);
			RectangleF rect = clientBounds;
			// Pulls the outline in by half its weight so the stroke, centred on the path, stays
			// inside the bounds.
			float inset = -0.5f * BorderLine.Weight;
			rect.Inflate(inset, inset);
			if (isVisible)
			{
				rect.Width -= margin;
				rect.Height -= margin;
			}

			// Coordinates are truncated to whole pixels; a collapsed side draws as a single line
			// instead of a rectangle.
			int width = (int)rect.Width;
			int height = (int)rect.Height;
			if (width > 0 && height > 0)
			{
				graphics.DrawObject(new RectanglePath(border, fill, (int)rect.X, (int)rect.Y, width, height));
			}
			else if (width > 0)
			{
				graphics.DrawLine(border, new PointF[] { new PointF((int)rect.X, (int)rect.Y), new PointF((int)rect.X + width, (int)rect.Y) }, false);
			}
			else
			{
				graphics.DrawLine(border, new PointF[] { new PointF((int)rect.X, (int)rect.Y), new PointF((int)rect.X, (int)rect.Y + height) }, false);
			}
		}

		// The shadow needs room, a positive margin and a non-transparent fill color.
		if (!isVisible || margin <= 0 || !(fillColor != Color.Transparent))
		{
			return;
		}

		var shadowLine = new Line(FillColor, Margin);
		RectangleF shadow = clientBounds;
		shadow.Offset(Margin, Margin);
		// Offset by the margin then shortened by 1.5 margins, so the shadow ends half a margin
		// short of the far edges.
		shadow.Width -= 1.5f * Margin;
		shadow.Height -= 1.5f * Margin;
		graphics.DrawCollection(
			new ShapeBase2[]
			{
				new LinePath(
					shadowLine,
					new[] { new PointF(shadow.Right, shadow.Top), new PointF(shadow.Right, shadow.Bottom), new PointF(shadow.Left, shadow.Bottom) })
			});
	}
}
