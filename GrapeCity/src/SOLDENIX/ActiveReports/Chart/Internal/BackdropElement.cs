namespace GrapeCity.ActiveReports.Chart.Internal;

using System;
using System.Drawing;

using GrapeCity.ActiveReports.Chart.Graphics;

/// <summary>
/// Chart element that paints a <see cref="Backdrop"/>.
/// </summary>
internal sealed class BackdropElement: PaintableElementBase, ICloneable
{
	private Backdrop backdrop;

	private BackdropElement()
	{
	}

	/// <summary>
	/// Constructor.
	/// </summary>
	public BackdropElement(Backdrop source)
	{
		// Assigned through the property so construction and later changes store the backdrop the
		// same way.
		this.BackdropSource = source;
	}

	/// <summary>
	/// Gets or sets the backdrop.
	/// </summary>
	public Backdrop BackdropSource
	{
		get
		{
			return backdrop;
		}

		set
		{
			backdrop = value;
		}
	}

	public override void Draw(GraphicsStateBase graphics)
	{
	}

	/// <summary>
	/// Draw the Backdrop.
	/// </summary>
	protected override void DrawContent(GraphicsStateBase graphics)
	{
		Backdrop current = backdrop;
		if (current != null)
		{
			BackdropStyle style = backdrop.Style;
			// Transparent backdrops are skipped unless their graphics style is a picture, which
			// still needs painting.
			if (style != BackdropStyle.Transparent || backdrop.GraphicsStyle == BackdropStyle.Picture)
			{
				// Ends the current drawing first so the mouse handler attaches only to this
				// rectangle.
				if (base.MouseHandler != null)
				{
					graphics.EndDrawing();
				}

				graphics.DrawObject(new RectanglePath(null, backdrop, clientBounds.X, clientBounds.Y, clientBounds.Width, clientBounds.Height));
				if (base.MouseHandler != null)
				{
					graphics.DrawMouseHandler(base.MouseHandler);
				}
			}
		}
	}

	/// <summary>
	/// Sets the element's bounds and fits the backdrop to them.
	/// </summary>
	public override void SetBounds(GraphicsStateBase graphics, RectangleF bounds)
	{
		base.SetBounds(graphics, bounds);
		// Throws if no backdrop was set; DrawContent tolerates null but this method does not.
		backdrop.FitToRectangle(clientBounds);
	}

	public object Clone()
	{
		// Shallow copy: the clone shares the same Backdrop instance with the original.
		return this.MemberwiseClone();
	}
}
