/*
 * Renders a chart model onto a ProjectionRenderer, which the caller must assign to Canvas before
 * drawing. Draw prepares, sizes and draws the model created in the constructor, and can then
 * overlay series labels found by walking the nested layout. DrawError replaces the chart with a
 * red-bordered panel showing an exception's message and stack trace. When DrawingEnabled is false,
 * an outlined centered text is drawn over the chart. Each path first sets the renderer plane from
 * the target height with a negated Y axis.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml.Schema;
using System.Xml.Serialization;
using GrapeCity.ActiveReports.Chart.Graphics;
using GrapeCity.ActiveReports.Chart.Core;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	using TextAnchor = GrapeCity.ActiveReports.Chart.Graphics.TextAnchor;
	internal class ChartPainter
	{
		private ProjectionRenderer canvas;
		private EngineElement model;
		private bool drawingEnabled = true;

		internal ChartPainter()
		{
			model = new EngineElement(this);
		}

		internal EngineElement Model
		{
			get
			{
				return model;
			}
		}

		internal ProjectionRenderer Canvas
		{
			get
			{
				return canvas;
			}
			set
			{
				canvas = value;
			}
		}

		internal bool DrawingEnabled
		{
			get
			{
				return drawingEnabled;
			}
			set
			{
				drawingEnabled = value;
			}
		}

		internal void Draw(RectangleF boundingRect)
		{
			Draw(boundingRect, DrawParts.All);
		}

		internal void Draw(RectangleF boundingRect, DrawParts drawParts)
		{
			// Returns without touching the canvas unless at least one drawing flag is set.
			if ((drawParts & DrawParts.All) == 0)
				return;

			using (new ProjectionRenderer.StateScope(canvas))
			{
				canvas.SetPlane(new Vector3d(0f, (float)boundingRect.Height, 0f),
					Vector3d.UnitX, -Vector3d.UnitY);

				if ((drawParts & DrawParts.Chart) != 0)
				{
					// The model is prepared and given its bounds before DrawAll, and the overlay
					// text is added only after the chart items.
					model.Prepare(canvas);
					model.SetBoundRect(canvas, boundingRect);
					model.DrawAll(canvas);
					if (!DrawingEnabled)
						DrawWatermark(canvas, boundingRect);
				}
				if ((drawParts & DrawParts.Tooltips) != 0)
				{
					DrawLabels(model, canvas);
				}
			}
		}

		internal void DrawError(Exception exception, RectangleF bounds)
		{
			// Unlike Draw, this path opens no state scope around its changes.
			canvas.SetPlane(new Vector3d(0f, (float)bounds.Height, 0f),
				Vector3d.UnitX, -Vector3d.UnitY);

			Line border = new Line(Color.Red, 2);
			Backdrop backdrop = new Backdrop(Color.White);

			TextStyle messageStyle = new TextStyle();
			messageStyle.Font = new GrapeCity.ActiveReports.Chart.Drawing.Font(GenericFontNames.GenericMonospace, 10);
			TextStyle traceStyle = new TextStyle();
			traceStyle.Font = new GrapeCity.ActiveReports.Chart.Drawing.Font(GenericFontNames.GenericMonospace, 8);
			TextStyle headerStyle = new TextStyle();
			headerStyle.Font = new GrapeCity.ActiveReports.Chart.Drawing.Font(GenericFontNames.GenericSansSerif, 12, GrapeCity.ActiveReports.Chart.Drawing.FontStyle.Bold);

			messageStyle.MaxWidth = traceStyle.MaxWidth = headerStyle.MaxWidth = (int)bounds.Width;
			// Width and height shrink by one before the border rectangle is built from bounds,
			// while the text width limits set above keep the full width.
			bounds.Width--; bounds.Height--;

			try
			{
				PointF location = bounds.Location;

				// header
				TextLabel header = new TextLabel(headerStyle, location, "Failed to draw the chart.\n\nThe reason is:");
				// Each label is measured by transforming it, and the next label starts that far
				// below. The message gets 20 extra units of spacing.
				location.Y += GeometryHelper.GetBoundingRectangle(canvas.TransformLabel(header, false)).Height;

				TextLabel message = new TextLabel(messageStyle, location, exception.Message);
				location.Y += (float)(GeometryHelper.GetBoundingRectangle(canvas.TransformLabel(message, false)).Height + 20);

				TextLabel traceHeader = new TextLabel(headerStyle, location, "Stack Trace:");
				location.Y += GeometryHelper.GetBoundingRectangle(canvas.TransformLabel(traceHeader, false)).Height;

				TextLabel trace = new TextLabel(traceStyle, location, exception.StackTrace);

				// Every item is added in this single call, so a failure while measuring adds
				// nothing, and the empty catch keeps that failure from escaping.
				canvas.AddItems(new SceneItem[] { new RectangleShape(border, backdrop, bounds), header, message, traceHeader, trace });
			}
			catch 
			{
			}
		}

		/// <summary>
		/// Walks the layout depth first. Each plot area asks its series views in turn to draw a
		/// label, and the first view that returns true ends the whole walk with true. Nested
		/// layouts are searched recursively, and an element without a layout returns false.
		/// </summary>
		private bool DrawLabels(LayoutElement element, ProjectionRenderer renderer)
		{
			if (element.Layout == null)
			{
				return false;
			}

			foreach (TextElement component in element.Layout.Components)
			{
				PlotArea3D plotArea = component as PlotArea3D;
				if (plotArea != null)
				{
					foreach (SeriesView view in plotArea.Layers)
					{
						if (view.DrawLabel(renderer))
						{
							return true;
						}
					}
				}
				else
				{
					LayoutElement layout = component as LayoutElement;
					if (layout != null)
					{
						if (DrawLabels(layout, renderer))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		private void DrawWatermark(ProjectionRenderer renderer, RectangleF boundingrect)
		{
			string text = "SharpGraph for .NET. Evaluation copy\n© 2005 Sample Vendor, Ltd.  http://www.vendor.example";
			renderer.SetPlane(new Vector3d(0f, (float)boundingrect.Height, 0f),
				Vector3d.UnitX, -Vector3d.UnitY);
			TextStyle ts = new TextStyle();
			ts.Font = new GrapeCity.ActiveReports.Chart.Drawing.Font(GenericFontNames.GenericSansSerif, 8, GrapeCity.ActiveReports.Chart.Drawing.FontStyle.Regular);
			ts.Color = Color.Black;
			ts.Anchor = TextAnchor.Center;
			ts.Align = TextAlign.Center;
			ts.MaxWidth = (int)boundingrect.Width;
			ts.MaxHeight = (int)boundingrect.Height;

			try
			{
				ArrayList Objs = new ArrayList();
				// From the center c, the text is placed in black at c.X - 1, then c.X + 1, then
				// c.Y - 1 and c.Y + 1, and finally in white back at c. The result is light text
				// with a dark one-unit outline.
				PointF p = new PointF(boundingrect.X + boundingrect.Width / 2, boundingrect.Y + boundingrect.Height / 2);
				p.X--;

				Objs.Add((SceneItem)new TextLabel(ts, p, text));

				p.X += 2;
				Objs.Add((SceneItem)new TextLabel(ts, p, text));

				p.X--;
				p.Y--;
				Objs.Add((SceneItem)new TextLabel(ts, p, text));

				p.Y += 2;
				Objs.Add((SceneItem)new TextLabel(ts, p, text));

				// Text anti-aliasing is on only for these labels, and any exception silently skips
				// the remaining steps.
				renderer.SetAntiAliasMode(AntiAliasMode.Text);

				renderer.AddItems((SceneItem[])Objs.ToArray(typeof(SceneItem)));

				p.Y--;
				ts.Color = Color.White;
				renderer.AddItem(new TextLabel(ts, p, text));

				renderer.ResetAntiAliasMode(AntiAliasMode.None);
			}
			catch
			{
			}
		}
	}
}
