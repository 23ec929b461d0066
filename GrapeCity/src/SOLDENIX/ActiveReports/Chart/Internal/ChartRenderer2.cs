/*
 * Renders a chart onto a GraphicsStateBase canvas that callers assign through Canvas before
 * drawing. Draw and DrawParts enter a render scope and set the canvas coordinate vectors from the
 * bounds height. Then, depending on the requested flags, the root OwnedChartElement draws, lays
 * out and paints itself, a watermark is added when the renderer is not interactive, and the
 * element tree is walked to draw series labels. DrawError draws an exception report in place of
 * the chart, and both error and watermark drawing discard any exception raised while building or
 * drawing their labels.
 */
using System;
using System.Collections;
using System.Drawing;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal class ChartRenderer2
    {
        /// <summary>
        /// Shared by every drawing method and dereferenced without a null check, so it must be
        /// assigned before Draw, DrawParts or DrawError is called.
        /// </summary>
        private GraphicsStateBase canvas;
        /// <summary>
        /// Root element of the chart, created once with this renderer as its owner and reused for
        /// every draw, so the Objects and Tooltips passes work on the same tree.
        /// </summary>
        private OwnedChartElement tooltips;

        internal ChartRenderer2()
        {
            tooltips = new OwnedChartElement(this);
        }

        internal OwnedChartElement Tooltips
        {
            get
            {
                return tooltips;
            }
        }

        /// <summary>
        /// Obtains graphics and provides modifying, etc.
        /// </summary>
        internal GraphicsStateBase Canvas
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

        internal bool IsInteractive
        {
            get
            {
                return interactive;
            }

            set
            {
                interactive = value;
            }
        }

        /// <summary>
        /// Defaults to true; the Objects pass adds the watermark only when this is set to false.
        /// </summary>
        private bool interactive = true;

        /// <summary>
        /// Draws out the chart in the given area.
        /// </summary>
        /// <param name="bounds">The area where to draw out the objects.</param>
        internal void Draw(RectangleF bounds)
        {
            DrawParts(bounds, GrapeCity.ActiveReports.Chart.Core.DrawParts.All);
        }

        /// <summary>
        /// Draws out the requested parts of the chart in the given area.
        /// </summary>
        /// <param name="bounds">The dimensions of the area where to draw out the objects.</param>
        /// <param name="parts">One of the <see cref="GrapeCity.ActiveReports.Chart.Core.DrawParts">DrawParts</see> values.</param>
        internal void DrawParts(RectangleF bounds, GrapeCity.ActiveReports.Chart.Core.DrawParts parts)
        {
            // A mask that shares no bit with All draws nothing and skips the render scope
            // entirely.
            if ((parts & GrapeCity.ActiveReports.Chart.Core.DrawParts.All) == 0)
            {
                return;
            }

            // The scope wraps the whole pass, so it is disposed even when a drawing call throws.
            using (new GraphicsStateBase.RenderScope(canvas))
            {
                // Passes an origin at the bounds height together with the X unit vector and the
                // negated Y unit vector; every later drawing call in this pass uses these vectors.
                canvas.SetVectors(new Vector3(0, bounds.Height, 0), Vector3.OrtX, -Vector3.OrtY);

                if ((parts & GrapeCity.ActiveReports.Chart.Core.DrawParts.Objects) != 0)
                {
                    // Draw, SetBounds and Paint run in this order on the root element within one
                    // pass, and the watermark is drawn only after Paint has finished.
                    tooltips.Draw(canvas);
                    tooltips.SetBounds(canvas, bounds);
                    tooltips.Paint(canvas);

                    if (!IsInteractive)
                    {
                        DrawWatermark(canvas, bounds);
                    }
                }

                // Checked independently of Objects, so with both flags set the labels are drawn
                // after the objects; the boolean result of the label walk is ignored here.
                if ((parts & GrapeCity.ActiveReports.Chart.Core.DrawParts.Tooltips) != 0)
                {
                    DrawLabels(tooltips, canvas);
                }
            }
        }

        /// <summary>
        /// Draws out an exception.
        /// </summary>
        internal void DrawError(Exception error, RectangleF bounds)
        {
            // Unlike DrawParts, no render scope is entered here, and this call sits outside the
            // try block, so a null canvas still throws to the caller.
            canvas.SetVectors(new Vector3(0, bounds.Height, 0), Vector3.OrtX, -Vector3.OrtY);

            {
                var border = new GrapeCity.ActiveReports.Chart.Graphics.Line(System.Drawing.Color.Red, 2);
                GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop = new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(System.Drawing.Color.White);
                var messageStyle = new GrapeCity.ActiveReports.Chart.Graphics.TextStyle();
                messageStyle.Font = new GrapeCity.ActiveReports.Chart.Drawing.Font(DefaultFontNames.GenericMonospace, 10.0f);
                var traceStyle = new GrapeCity.ActiveReports.Chart.Graphics.TextStyle();
                traceStyle.Font = new GrapeCity.ActiveReports.Chart.Drawing.Font(DefaultFontNames.GenericMonospace, 8.0f);
                var titleStyle = new GrapeCity.ActiveReports.Chart.Graphics.TextStyle();
                titleStyle.Font = new GrapeCity.ActiveReports.Chart.Drawing.Font(DefaultFontNames.GenericSansSerif, 12.0f, GrapeCity.ActiveReports.Chart.Drawing.FontStyle.Bold);
                traceStyle.MaxWidth = titleStyle.MaxWidth = messageStyle.MaxWidth = (int)bounds.Width;

                // The border rectangle is built from these reduced bounds, while the text styles
                // keep the unreduced width; a 200 by 100 area gives a 199 by 99 rectangle at the
                // same location and a MaxWidth of 200.
                bounds.Width--;
                bounds.Height--;

                try
                {
                    // Labels are stacked top-down: each starts at the running location, and the
                    // next is moved down by the height of the previous label's measured bounding
                    // quad, plus 20 after the message; a title 16 high and a message 30 high put
                    // the stack-trace heading at Y + 66.
                    PointF location = bounds.Location;

                    {
                        TextLabel2 title = new TextLabel2(titleStyle, location, ResourceStringTable.GetResourceString(28764));
                        location.Y = location.Y + GeometryUtil.GetQuadBounds(canvas.GetPolygon(title, false)).Height;

                        TextLabel2 message = new TextLabel2(messageStyle, location, error.Message);
                        location.Y = location.Y + (GeometryUtil.GetQuadBounds(canvas.GetPolygon(message, false)).Height + 20);

                        TextLabel2 traceTitle = new TextLabel2(titleStyle, location, ResourceStringTable.GetResourceString(28692));
                        location.Y = location.Y + GeometryUtil.GetQuadBounds(canvas.GetPolygon(traceTitle, false)).Height;

                        TextLabel2 trace = new TextLabel2(traceStyle, location, error.StackTrace);

                        // Everything is drawn in one call, with the bordered backdrop first in the
                        // array followed by the four labels.
                        canvas.DrawCollection(new ShapeBase2[] { new RectanglePath(border, backdrop, bounds), title, message, traceTitle, trace });
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Depth-first walk over the element's group: each plot area's series are cast to
        /// LabelLayer and asked to draw their label, any other child that is a LayoutElement is
        /// searched recursively, and the walk stops and returns true as soon as one DrawLabel call
        /// returns true. A series that is not a LabelLayer makes the cast throw
        /// InvalidCastException, and an element with no group yields false.
        /// </summary>
        private bool DrawLabels(LayoutElement element, GraphicsStateBase graphics)
        {
            if (element.Group != null)
            {
                foreach (StyledElementBase child in element.Group.Elements)
                {
                    var plotArea = child as ChartPlotArea;

                    if (plotArea != null)
                    {
                        foreach (object series in plotArea.SeriesList)
                        {
                            if (((LabelLayer)series).DrawLabel(graphics))
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        LayoutElement layout = child as LayoutElement;

                        if (layout != null && DrawLabels(layout, graphics))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Draws the text as a white label surrounded by four black copies shifted one unit left,
        /// right, up and down from the centre of the bounds.
        /// </summary>
        private void DrawWatermark(GraphicsStateBase graphics, RectangleF bounds)
        {
            string text = ResourceStringTable.GetResourceString(32660);

            {
                graphics.SetVectors(new Vector3(0, bounds.Height, 0), Vector3.OrtX, -Vector3.OrtY);

                GrapeCity.ActiveReports.Chart.Graphics.TextStyle style = new GrapeCity.ActiveReports.Chart.Graphics.TextStyle();
                style.Font = new GrapeCity.ActiveReports.Chart.Drawing.Font(DefaultFontNames.GenericSansSerif, 8.0f, GrapeCity.ActiveReports.Chart.Drawing.FontStyle.Regular);
                style.Color = Color.Black;
                style.Anchor = GrapeCity.ActiveReports.Chart.Graphics.TextAnchor.Center;
                style.Align = GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.TextAlign.Center;
                style.MaxWidth = (int)bounds.Width;
                style.MaxHeight = (int)bounds.Height;

                try
                {
                    {
                        ArrayList labels = new ArrayList();
                        var center = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);

                        // Traced from the centre (cx, cy), the shifts place the black copies at
                        // (cx-1, cy), (cx+1, cy), (cx, cy-1) and (cx, cy+1), and the final Y
                        // adjustment below returns the point to (cx, cy) for the white copy.
                        center.X -= 1;
                        labels.Add(new TextLabel2(style, center, text));
                        center.X += 2;
                        labels.Add(new TextLabel2(style, center, text));
                        center.X -= 1;
                        center.Y -= 1;
                        labels.Add(new TextLabel2(style, center, text));
                        center.Y += 2;
                        labels.Add(new TextLabel2(style, center, text));

                        // Text anti-aliasing is applied around both draws and then switched back
                        // with None.
                        graphics.ApplyAntiAliasMode(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode.Text);
                        graphics.DrawCollection(labels);

                        center.Y -= 1;
                        // The shared style object is recoloured only after DrawCollection has
                        // drawn the black copies.
                        style.Color = Color.White;
                        graphics.DrawObject(new TextLabel2(style, center, text));
                        graphics.RestoreAntiAliasMode(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode.None);
                    }
                }
                catch
                {
                }
            }
        }
    }
}
