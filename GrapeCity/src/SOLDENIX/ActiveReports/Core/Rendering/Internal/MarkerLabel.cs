/*
 * Draws one text label beside a chart point at a chosen placement. Draw turns Placement into a
 * text anchor and an offset direction, then keeps the label inside OutputAreaBounds when that is
 * set. If a LabelOptions with a border pen is passed, it moves the label clear of earlier labels
 * and draws leader lines back to the point when the label moved. Without one, the label is drawn
 * at the adjusted point with no collision handling. Anti-aliasing is set at the start of Draw and
 * reset at the end.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System.Drawing;
    using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;
    using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;

    internal class MarkerLabel : RenderElement
    {
        private Pen2 borderLine;

        private BackdropElement backdrop;

        private Alignment placement = Alignment.Auto;

        private bool isRotated;

        /// <summary>
        /// When set, Draw swaps x and y while clamping and placing, treating the output area as
        /// transposed.
        /// </summary>
        public bool IsRotated
        {
            get
            {
                return this.isRotated;
            }

            set
            {
                this.isRotated = value;
            }
        }

        public RectangleF OutputAreaBounds
        {
            get
            {
                return this.outputAreaBounds;
            }

            set
            {
                this.outputAreaBounds = value;
                // Only the size is kept; the location is forced to (0,0), so clamping in Draw
                // measures from the origin.
                this.outputAreaBounds.Location = PointF.Empty;
            }
        }

        public Pen2 BorderLine
        {
            get
            {
                return this.borderLine;
            }

            set
            {
                this.borderLine = value;
            }
        }

        public BackdropElement Backdrop
        {
            get
            {
                return this.backdrop;
            }

            set
            {
                this.backdrop = value;
            }
        }

        public Alignment Placement
        {
            get
            {
                return this.placement;
            }

            set
            {
                this.placement = value;
            }
        }

        public TextFont Font
        {
            get
            {
                return this.font;
            }

            set
            {
                this.font = value;
            }
        }

        public string Format
        {
            get
            {
                return this.format;
            }

            set
            {
                this.format = value;
            }
        }

        /// <summary>
        /// offset is the distance from location toward the placement side; bounds_cache may be
        /// null, which skips collision placement.
        /// </summary>
        public void Draw(Viewport3D g, PointF location, string text, float offset, LabelOptions bounds_cache)
        {
            g.SetAntiAlias(this.antiAliasMode);
            // Null or empty text draws nothing, but anti-aliasing is still reset.
            if (!string.IsNullOrEmpty(text))
            {
                if (this.font != null)
                {
                    int hdist = 0, vdist = 0;
                    TextFont txt = this.font;
                    TextAnchor ta = TextAnchor.Center;
                    // Example: Placement TopRight with offset 4 at (100,50) gives anchor
                    // BottomLeft, x1 104 and y1 54.
                    GetPlacementAnchor(Placement, ref ta, out hdist, out vdist);
                    txt.Anchor = ta;
                    TextLabelShape ti = new TextLabelShape(txt, location, text);
                    float d1 = offset;
                    float x1 = location.X + (d1 * hdist);
                    float y1 = location.Y + (d1 * vdist);

                    // Empty bounds skip clamping entirely.
                    if (!this.outputAreaBounds.IsEmpty)
                    {
                        // adjust label location to stay in chart plot area
                        float lw = ti.Style.ExternalBounds.Width;
                        float lh = ti.Style.ExternalBounds.Height;
                        SizeF sz = this.OutputAreaBounds.Size;
                        if (this.IsRotated)
                        {
                            sz = new SizeF(sz.Height, sz.Width);
                            var xchng = x1;
                            x1 = y1;
                            y1 = xchng;
                        }

                        // A left anchor means the text extends from x1 by lw, so its far edge is
                        // clamped: with width 200, lw 40 and x1 190, x1 becomes 160. A right
                        // anchor keeps x1 at least lw, and a middle anchor keeps the text lw/2
                        // from both edges.
                        if ((ta & TextAnchor.MaskLeft) != 0)
                        {
                            if (x1 + lw > sz.Width)
                            {
                                x1 = sz.Width - lw;
                            }
                        }
                        else if ((ta & TextAnchor.MaskRight) != 0)
                        {
                            if (x1 - lw < 0)
                            {
                                x1 = lw;
                            }
                        }
                        else
                        {
                            if (x1 + (lw / 2) > sz.Width)
                            {
                                x1 = sz.Width - (lw / 2);
                            }

                            if (x1 - (lw / 2) < 0)
                            {
                                x1 = lw / 2;
                            }
                        }

                        // Vertically the same rule holds with lh: a bottom anchor clamps y1 + lh
                        // to the height, a top anchor keeps y1 at least lh, and a middle anchor
                        // stays lh/2 from both edges.
                        if ((ta & TextAnchor.MaskBottom) != 0)
                        {
                            if (y1 + lh > sz.Height)
                            {
                                y1 = sz.Height - lh;
                            }
                        }
                        else if ((ta & TextAnchor.MaskTop) != 0)
                        {
                            if (y1 - lh < 0)
                            {
                                y1 = lh;
                            }
                        }
                        else
                        {
                            if (y1 + (lh / 2) > sz.Height)
                            {
                                y1 = sz.Height - (lh / 2);
                            }

                            if (y1 - (lh / 2) < 0)
                            {
                                y1 = lh / 2;
                            }
                        }

                        // Restores the real x/y after clamping in the transposed frame.
                        if (this.IsRotated)
                        {
                            var xchng = x1;
                            x1 = y1;
                            y1 = xchng;
                        }
                    }

                    // Collision placement and leader lines run only when a pen is present.
                    if (bounds_cache != null && bounds_cache.BorderLine != null)
                    {
                        PointF pt;
                        SizeF sz;
                        RectangleF rcBounds, rcOutBounds;
                        if (!IsRotated)
                        {
                            pt = new PointF(x1, y1);
                            sz = new SizeF(ti.Style.ExternalBounds.Width, ti.Style.ExternalBounds.Height);
                            rcBounds = new RectangleF(pt, sz);
                            rcOutBounds = OutputAreaBounds;
                            rcBounds = bounds_cache.PlaceWithinBounds(rcBounds, rcOutBounds, this.IsRotated);
                        }
                        else
                        {
                            // In the rotated case the point and output bounds are transposed for
                            // PlaceWithinBounds, then the result's X and Y are swapped back while
                            // its size is kept.
                            pt = new PointF(y1, x1);
                            sz = new SizeF(ti.Style.ExternalBounds.Width, ti.Style.ExternalBounds.Height);
                            rcBounds = new RectangleF(pt, sz);
                            rcOutBounds = new RectangleF(OutputAreaBounds.Y, OutputAreaBounds.X, OutputAreaBounds.Height, OutputAreaBounds.Width);
                            rcBounds = bounds_cache.PlaceWithinBounds(rcBounds, rcOutBounds, this.IsRotated);
                            rcBounds = new RectangleF(rcBounds.Y, rcBounds.X, rcBounds.Width, rcBounds.Height);
                            rcOutBounds = new RectangleF(rcOutBounds.Y, rcOutBounds.X, rcOutBounds.Height, rcOutBounds.Width);
                        }

                        // The clamped point is used to tell whether PlaceWithinBounds moved the
                        // label.
                        pt = new PointF(x1, y1);
                        // Empty means the placement was rejected, so the label is not drawn at
                        // all.
                        if (!rcBounds.IsEmpty)
                        {
                            ti.AnchorPoint = rcBounds.Location;
                            g.Draw(ti);
                            // Leader lines are drawn only when the label moved and its rectangle
                            // still overlaps the output bounds.
                            if (!ti.AnchorPoint.Equals(pt) && rcOutBounds.IntersectsWith(rcBounds))
                            {
                                // draw the link:
                                float lx1, lx2;
                                // lx1..lx2 span the label width at the placed location according
                                // to the horizontal anchor. ly1 picks one edge: ry1 minus the
                                // height for top anchors, ry1 for bottom anchors, and half the
                                // height for middle anchors.
                                float rx2 = !this.IsRotated ? rcBounds.Location.X : rcBounds.Location.Y;
                                if ((ta & TextAnchor.MaskLeft) != 0)
                                {
                                    lx1 = rx2;
                                    lx2 = rx2 + ti.Style.ExternalBounds.Width;
                                }
                                else if ((ta & TextAnchor.MaskRight) != 0)
                                {
                                    lx1 = rx2 - ti.Style.ExternalBounds.Width;
                                    lx2 = rx2;
                                }
                                else
                                {
                                    lx1 = rx2 - (ti.Style.ExternalBounds.Width / 2);
                                    lx2 = rx2 + (ti.Style.ExternalBounds.Width / 2);
                                }

                                var ry1 = !this.IsRotated ? rcBounds.Location.Y : rcBounds.Location.X;
                                float ly1;
                                if ((ta & TextAnchor.MaskTop) != 0)
                                {
                                    ly1 = ry1 - ti.Style.ExternalBounds.Height;
                                }
                                else if ((ta & TextAnchor.MaskBottom) != 0)
                                {
                                    ly1 = ry1;
                                }
                                else
                                {
                                    ly1 = ry1 - (ti.Style.ExternalBounds.Height / 2);
                                }

                                // The first segment runs along that label edge, with coordinates
                                // swapped back when rotated.
                                var p1 = new PointF(!this.IsRotated ? lx1 : ly1, !this.IsRotated ? ly1 : lx1);
                                var p2 = new PointF(!this.IsRotated ? lx2 : ly1, !this.IsRotated ? ly1 : lx2);
                                var pl = new Polygon3D(bounds_cache.BorderLine, p1, p2);
                                g.Draw(pl);

                                // The second segment joins the edge line to the original point.
                                var anchor = new PointF(!this.IsRotated ? location.X : ly1, !this.IsRotated ? ly1 : lx1);
                                var p3 = location;
                                var pl2 = new Polygon3D(bounds_cache.BorderLine, anchor, p3);
                                g.Draw(pl2);
                            }
                        }
                    }
                    else
                    {
                        ti.AnchorPoint = new PointF(x1, y1);
                        g.Draw(ti);
                    }
                }
            }

            g.ResetAntiAlias(this.antiAliasMode);
        }

        /// <summary>
        /// Picks the anchor on the side of the text opposite the placement, so the text lies toward
        /// the placement side; dx and dy are -1, 0 or 1 multipliers of the offset. Auto gives
        /// BottomMiddle with no offset and Center gives no offset. Any other value throws
        /// InvalidOperationException.
        /// </summary>
        private static void GetPlacementAnchor(Alignment placement, ref TextAnchor anchor, out int dx, out int dy)
        {
            dx = dy = 0;
            switch (placement)
            {
                case Alignment.Top:
                    anchor = TextAnchor.BottomMiddle;
                    dy = 1;
                    break;
                case Alignment.TopRight:
                    anchor = TextAnchor.BottomLeft;
                    dx = 1;
                    dy = 1;
                    break;
                case Alignment.TopLeft:
                    anchor = TextAnchor.BottomRight;
                    dx = -1;
                    dy = 1;
                    break;
                case Alignment.Center:
                    anchor = TextAnchor.Center;
                    break;
                case Alignment.Right:
                    anchor = TextAnchor.MiddleLeft;
                    dx = 1;
                    break;
                case Alignment.Left:
                    anchor = TextAnchor.MiddleRight;
                    dx = -1;
                    break;
                case Alignment.Bottom:
                    anchor = TextAnchor.TopMiddle;
                    dy = -1;
                    break;
                case Alignment.BottomRight:
                    anchor = TextAnchor.TopLeft;
                    dx = 1;
                    dy = -1;
                    break;
                case Alignment.BottomLeft:
                    anchor = TextAnchor.TopRight;
                    dx = -1;
                    dy = -1;
                    break;
                case Alignment.Auto:
                    anchor = TextAnchor.BottomMiddle;
                    break;
                default:
                    throw new System.InvalidOperationException("invalid LabelPlacement value");
            }
        }

        /// <summary>
        /// If this is set to null, Draw draws nothing.
        /// </summary>
        private TextFont font = new TextFont();

        private string format = string.Empty;

        /// <summary>
        /// Empty disables clamping in Draw.
        /// </summary>
        private RectangleF outputAreaBounds = RectangleF.Empty;
    }
}
