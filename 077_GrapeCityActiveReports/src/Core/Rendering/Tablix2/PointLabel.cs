/*
 * Draws one data point's text label beside the point, placed by an Alignment value, and can keep
 * it inside the output area and away from earlier labels. Draw turns Placement into a text anchor
 * and a direction through GetAnchor, offsets the point by the marker size, and clamps the position
 * when OutputAreaBounds is set. Given a PlacementContext with a border line, it also asks the
 * context for a free spot and draws leader lines to a label that was moved. IsRotated makes all of
 * these checks work on swapped X and Y. The anti-alias mode is pushed on entry and popped at the
 * end.
 */
#pragma warning disable 1591

using System.Diagnostics.CodeAnalysis;
using System.Drawing;

using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Chart.Graphics;
namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    internal class PointLabel : AntiAliasedObject
    {
        /// <summary>
        /// Makes Draw swap X and Y, and the area's width and height, in its bounds checks and
        /// placement.
        /// </summary>
        public bool IsRotated
        {
            get { return this.isRotated; }
            set { this.isRotated = value; }
        }

        /// <summary>
        /// The setter keeps only the size and resets the location to the origin, so Draw's clamping
        /// treats the area as starting at (0,0).
        /// </summary>
        public RectangleF OutputAreaBounds
        {
            get { return this.outputAreaBounds; }
            set
            {
                this.outputAreaBounds = value;
                this.outputAreaBounds.Location = Point.Empty;
            }
        }
        private BorderLineSpec borderLine;
        public BorderLineSpec BorderLine
        {
            get { return this.borderLine; }
            set { this.borderLine = value; }
        }

        private BackdropElement backdrop;
        public BackdropElement Backdrop
        {
            get { return this.backdrop; }
            set { this.backdrop = value; }
        }


        private Alignment placement;
        public Alignment Placement
        {
            get { return this.placement; }
            set { this.placement = value; }
        }


        private ChartFont font = new ChartFont();
        public ChartFont Font
        {
            get { return this.font; }
            set { this.font = value; }
        }


        private string format = string.Empty;
        public string Format
        {
            get { return this.format; }
            set { this.format = value; }
        }

        private bool isRotated;
        private RectangleF outputAreaBounds = RectangleF.Empty;

        public PointLabel()
        {
        }

        /// <summary>
        /// When the label is null or empty, or Font is null, nothing is drawn, but the anti-alias
        /// push and pop still pair up.
        /// </summary>
        public void Draw(DrawingDevice device, PointF point, string label, float markerSize, PlacementContext context)
        {
            device.PushAntiAliasMode(this.antiAliasMode);

            if (!string.IsNullOrEmpty(label))
            {
                if (this.font != null)
                {
                    int xM;
                    int yM;
                    ChartFont font = this.font;
                    GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.TextAnchor textAnchor = TextAnchor.Center;
                    // Example: TopRight with marker size 6 at (100,50) gives anchor BottomLeft and
                    // multipliers 1 and 1, so the text is anchored at (106,56).
                    GetAnchor(this.Placement, out textAnchor, out xM, out yM);
                    font.Anchor = textAnchor;

                    // Created at the raw point; its anchor point is replaced before drawing.
                    TextLabel text = new TextLabel(font, point, label);

                    var size = markerSize;
                    float x = point.X + size * xM;
                    float y = point.Y + size * yM;

                    // Check if text is within output area
                    if (!this.outputAreaBounds.IsEmpty)
                    {
                        float textW = text.Style.ExternalBounds.Width;
                        float textH = text.Style.ExternalBounds.Height;

                        var actualSize = this.OutputAreaBounds.Size;
                        // For rotated labels, the position and the area are swapped so the same
                        // checks apply, then swapped back afterwards.
                        if (this.IsRotated)
                        {
                            actualSize = new SizeF(actualSize.Height, actualSize.Width);
                            float lz = x;
                            x = y;
                            y = lz;
                        }

                        // Left-anchored text extends right of x, so its right edge is kept within
                        // the width; right-anchored text keeps x at least textW; centered text
                        // keeps both halves inside. Example: width 200 and textW 50 with a left
                        // anchor turn x = 180 into 150.
                        if ((font.Anchor & TextAnchor.MaskLeft) != 0)
                        {
                            if (x + textW > actualSize.Width)
                                x = actualSize.Width - textW;
                        }
                        else if ((font.Anchor & TextAnchor.MaskRight) != 0)
                        {
                            if (x - textW < 0)
                                x = textW;
                        }
                        else
                        {
                            if (x + textW / 2 > actualSize.Width)
                                x = actualSize.Width - textW / 2;
                            if (x - textW / 2 < 0)
                                x = textW / 2;
                        }

                        // The same clamping applies on Y: a bottom anchor keeps y + textH within
                        // the height, a top anchor keeps y at least textH, and a centered anchor
                        // keeps both halves inside.
                        if ((font.Anchor & TextAnchor.MaskBottom) != 0)
                        {
                            if (y + textH > actualSize.Height)
                                y = actualSize.Height - textH;
                        }
                        else if ((font.Anchor & TextAnchor.MaskTop) != 0)
                        {
                            if (y - textH < 0)
                                y = textH;
                        }
                        else
                        {
                            if (y + textH / 2 > actualSize.Height)
                                y = actualSize.Height - textH / 2;
                            if (y - textH / 2 < 0)
                                y = textH / 2;
                        }

                        if (this.IsRotated)
                        {
                            float lz = x;
                            x = y;
                            y = lz;
                        }
                    }

                    // The collision-aware path is taken only with a context that carries a border
                    // line.
                    if (context != null && context.BorderLine != null)
                    {
                        PointF p_DrawPoint;
                        SizeF p_TextSize;
                        RectangleF p_OutputArea;
                        RectangleF p_TextArea;
                        if (!this.IsRotated)
                        {
                            p_DrawPoint = new PointF(x, y);
                            p_TextSize = new SizeF(text.Style.ExternalBounds.Width, text.Style.ExternalBounds.Height);
                            p_OutputArea = this.OutputAreaBounds;
                            p_TextArea = context.PlaceRectangle(new RectangleF(p_DrawPoint, p_TextSize), p_OutputArea, this.IsRotated);
                        }
                        else
                        {
                            // When rotated, the point and area are passed to the context with X
                            // and Y swapped, and the location of the returned rectangle is swapped
                            // back.
                            p_DrawPoint = new PointF(y, x);
                            p_TextSize = new SizeF(text.Style.ExternalBounds.Width, text.Style.ExternalBounds.Height);
                            p_OutputArea = new RectangleF(this.OutputAreaBounds.Y, this.OutputAreaBounds.X, this.OutputAreaBounds.Height, this.OutputAreaBounds.Width);
                            p_TextArea = context.PlaceRectangle(new RectangleF(p_DrawPoint, p_TextSize), p_OutputArea, this.IsRotated);
                            p_TextArea = new RectangleF(p_TextArea.Y, p_TextArea.X, p_TextArea.Width, p_TextArea.Height);
                            p_OutputArea = new RectangleF(p_OutputArea.Y, p_OutputArea.X, p_OutputArea.Height, p_OutputArea.Width); // OutputAreaBounds
                        }
                        // The clamped position, used to tell whether placement moved the label.
                        PointF originalDrawPoint = new PointF(x, y);


                        // An empty result means the label did not fit within the area, so it is
                        // not drawn.
                        if (!p_TextArea.IsEmpty)
                        {
                            text.AnchorPoint = p_TextArea.Location;
                            device.Draw(text);

                            // A leader is drawn only when the label moved and still overlaps the
                            // output area.
                            if (!text.AnchorPoint.Equals(originalDrawPoint))
                            {
                                if (p_OutputArea.IntersectsWith(p_TextArea))
                                {
                                    // Calculate LineStart point
                                    float x1, x2;
                                    // x1 to x2 spans the label's width according to the anchor's
                                    // horizontal part; y1 comes from the anchor's vertical part.
                                    float objX = !this.IsRotated ? p_TextArea.Location.X : p_TextArea.Location.Y;
                                    if ((font.Anchor & TextAnchor.MaskLeft) != 0)
                                    {
                                        x1 = objX;
                                        x2 = objX + text.Style.ExternalBounds.Width;
                                    }
                                    else if ((font.Anchor & TextAnchor.MaskRight) != 0)
                                    {
                                        x1 = objX - text.Style.ExternalBounds.Width;
                                        x2 = objX;
                                    }
                                    else
                                    {
                                        x1 = objX - text.Style.ExternalBounds.Width / 2;
                                        x2 = objX + text.Style.ExternalBounds.Width / 2;
                                    }

                                    float y1;
                                    float objY = !this.IsRotated ? p_TextArea.Location.Y : p_TextArea.Location.X;
                                    if ((font.Anchor & TextAnchor.MaskTop) != 0)
                                    {
                                        y1 = objY - text.Style.ExternalBounds.Height;
                                    }
                                    else if ((font.Anchor & TextAnchor.MaskBottom) != 0)
                                    {
                                        y1 = objY;
                                    }
                                    else
                                    {
                                        y1 = objY - text.Style.ExternalBounds.Height / 2;
                                    }

                                    PointF lnP1;
                                    PointF lnP2;
                                    if (!this.IsRotated)
                                    {
                                        lnP1 = new PointF(x1, y1);
                                        lnP2 = new PointF(x2, y1);
                                    }
                                    else
                                    {
                                        lnP1 = new PointF(y1, x1);
                                        lnP2 = new PointF(y1, x2);
                                    }
                                    // The first segment runs along the label at y1, across its
                                    // width.
                                    LineSegment line = new LineSegment(context.BorderLine, lnP1, lnP2);

                                    device.Draw(line);
                                    PointF lP_P1;
                                    if (!this.IsRotated)
                                    {
                                        lP_P1 = new PointF(point.X, y1);
                                    }
                                    else
                                    {
                                        lP_P1 = new PointF(y1, x1);
                                    }
                                    // The second segment joins the data point to the label line,
                                    // starting at (point.X, y1) when not rotated and at (y1, x1)
                                    // when rotated.
                                    LineSegment labelLine = new LineSegment(context.BorderLine, lP_P1, point);
                                    device.Draw(labelLine);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without a usable context, the label goes at the clamped position with no
                        // collision check.
                        text.AnchorPoint = new PointF(x, y);
                        device.Draw(text);
                    }
                }
            }
            device.PopAntiAliasMode(this.antiAliasMode);
        }

        /// <summary>
        /// Maps each placement to a text anchor and to X (n) and Y (m) multipliers of the marker
        /// size. Center and Auto add no offset, and Auto anchors at BottomMiddle; any other
        /// unlisted value throws InvalidOperationException.
        /// </summary>
        private static void GetAnchor(Alignment alignment, out TextAnchor textAnchor, out int n, out int m)
        {
            n = m = 0;

            switch (alignment)
            {
                case Alignment.Top:
                    textAnchor = TextAnchor.BottomMiddle;
                    m = 1;
                    break;
                case Alignment.TopRight:
                    textAnchor = TextAnchor.BottomLeft;
                    n = 1;
                    m = 1;
                    break;
                case Alignment.TopLeft:
                    textAnchor = TextAnchor.BottomRight;
                    n = -1;
                    m = 1;
                    break;
                case Alignment.Center:
                    textAnchor = TextAnchor.Center;
                    break;
                case Alignment.Right:
                    textAnchor = TextAnchor.MiddleLeft;
                    n = 1;
                    break;
                case Alignment.Left:
                    textAnchor = TextAnchor.MiddleRight;
                    n = -1;
                    break;
                case Alignment.Bottom:
                    textAnchor = TextAnchor.TopMiddle;
                    m = -1;
                    break;
                case Alignment.BottomRight:
                    textAnchor = TextAnchor.TopLeft;
                    n = 1;
                    m = -1;
                    break;
                case Alignment.BottomLeft:
                    textAnchor = TextAnchor.TopRight;
                    n = -1;
                    m = -1;
                    break;
                case Alignment.Auto:
                    textAnchor = TextAnchor.BottomMiddle;
                    break;
                default:
                    throw new System.InvalidOperationException("invalid LabelPlacement value");
            }
        }
    }
}
