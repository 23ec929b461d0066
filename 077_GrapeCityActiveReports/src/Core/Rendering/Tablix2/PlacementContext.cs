/*
 * Keeps a list of rectangles already placed and moves each new rectangle so it avoids them.
 * PlaceRectangle shifts a rectangle along Y and refuses one that ends outside its bounds;
 * AppendRectangle shifts along X without any bounds check. Both rely on FindIntersection, which
 * returns one box covering every placed rectangle the candidate touches, and both record the final
 * rectangle so later calls avoid it. The optional border line is carried for PointLabel to draw
 * leader lines with.
 */
#pragma warning disable 1591

using System.Collections;
using System.Drawing;

namespace GrapeCity.ActiveReports.Core.Rendering.Tablix2
{
    internal sealed class PlacementContext
    {
        /// <summary>
        /// Null when the context is built with the parameterless constructor; PointLabel then skips
        /// collision placement.
        /// </summary>
        private readonly BorderLineSpec borderLine;

        /// <summary>
        /// Grows with each accepted rectangle and is never cleared here, so one context covers all
        /// the rectangles that must avoid each other.
        /// </summary>
        private readonly ArrayList placedRects = new ArrayList();

        internal PlacementContext(BorderLineSpec borderLine)
        {
            this.borderLine = borderLine;
        }

        internal PlacementContext()
        {
            this.borderLine = null;
        }

        internal BorderLineSpec BorderLine
        {
            get { return this.borderLine; }
        }


        /// <summary>
        /// Returns the moved rectangle, or RectangleF.Empty when it ends outside bounds, in which
        /// case nothing is recorded. The first overlap picks the direction: if the blocking box's
        /// Top is greater than the candidate's, the candidate steps to intersection.Top minus
        /// intersection.Height; otherwise it steps to intersection.Top plus its own height. Each
        /// loop moves at most once per placed rectangle, so a crowded list can leave an overlap in
        /// place.
        /// </summary>
        internal RectangleF PlaceRectangle(RectangleF rect, RectangleF bounds, bool rotated)
        {
            RectangleF intersection = this.FindIntersection(rect);
            if (!intersection.IsEmpty)
            {
                if (intersection.Top > rect.Top)
                {
                    for (int n = 0; !intersection.IsEmpty && n < this.placedRects.Count; intersection = this.FindIntersection(rect))
                    {
                        n++;
                        rect = new RectangleF(rect.Left,
                                              intersection.Top - intersection.Height,
                                              rect.Width,
                                              rect.Height);
                        // Stepping past bounds.Top turns the search around; it then steps the
                        // other way and stops.
                        if (rect.Top - rect.Height < bounds.Top)
                        {
                            rect = new RectangleF(rect.Left,
                                                  intersection.Top + rect.Height,
                                                  rect.Width,
                                                  rect.Height);
                            intersection = this.FindIntersection(rect);
                            for (n = 0; n < this.placedRects.Count; n++)
                            {
                                if (intersection.IsEmpty)
                                {
                                    //intersection with no others
                                    break;
                                }
                                rect = new RectangleF(rect.Left,
                                                      intersection.Top + rect.Height,
                                                      rect.Width,
                                                      rect.Height);
                                intersection = this.FindIntersection(rect);
                            }
                            break;
                        }
                    }
                }
                else
                {
                    for (int n = 0; !intersection.IsEmpty && n < this.placedRects.Count; intersection = this.FindIntersection(rect))
                    {
                        n++;
                        rect = new RectangleF(rect.Left,
                                              intersection.Top + rect.Height,
                                              rect.Width,
                                              rect.Height);
                        // Stepping past the bottom of bounds turns the search around in the same
                        // way.
                        if (rect.Top > bounds.Top + bounds.Height)
                        {
                            rect = new RectangleF(rect.Left,
                                                  intersection.Top - intersection.Height,
                                                  rect.Width,
                                                  rect.Height);
                            intersection = this.FindIntersection(rect);
                            for (n = 0; n < this.placedRects.Count; n++)
                            {
                                if (intersection.IsEmpty)
                                {
                                    //intersection with no others
                                    break;
                                }
                                rect = new RectangleF(rect.Left,
                                                      intersection.Top - intersection.Height,
                                                      rect.Width,
                                                      rect.Height);
                                intersection = this.FindIntersection(rect);
                            }
                            break;
                        }
                    }
                }
            }

            // A rotated rectangle is checked by its Top only and an unrotated one by its bottom
            // edge; either is rejected if it starts above bounds.Top.
            if ((!rotated ? rect.Top + rect.Height : rect.Top) > bounds.Top + bounds.Height
                || rect.Top < bounds.Top)
            {
                //intersection with boundaries
                rect = RectangleF.Empty;
            }
            else
            {
                this.placedRects.Add(rect);
            }

            return rect;
        }

        /// <summary>
        /// Moves the rectangle to the left or right of the blocking box, at most once per placed
        /// rectangle, and always records the result.
        /// </summary>
        internal RectangleF AppendRectangle(RectangleF rect, bool toLeft)
        {
            RectangleF intersection = this.FindIntersection(rect);
            if (!intersection.IsEmpty)
            {
                if (toLeft)
                {
                    for (int n = 0; !intersection.IsEmpty && n < this.placedRects.Count; intersection = this.FindIntersection(rect))
                    {
                        n++;
                        rect = new RectangleF(intersection.Left - rect.Width,
                                              rect.Top,
                                              rect.Width,
                                              rect.Height);
                    }
                }
                else
                {
                    for (int n = 0; !intersection.IsEmpty && n < this.placedRects.Count; intersection = this.FindIntersection(rect))
                    {
                        n++;
                        rect = new RectangleF(intersection.Left + intersection.Width,
                                              rect.Top,
                                              rect.Width,
                                              rect.Height);
                    }
                }
            }

            this.placedRects.Add(rect);
            return rect;
        }

        /// <summary>
        /// A single intersecting rectangle is returned as is. Several are merged into one box with
        /// the smallest Left, the largest right edge and the largest Top, and a height reaching
        /// down to the smallest Top minus Height. Example: (0,10,5,4) and (2,20,5,3) give left 0,
        /// top 20, bottom min(6,17) = 6 and right 7, so the result is (0,20,7,14).
        /// </summary>
        private RectangleF FindIntersection(RectangleF rect)
        {
            RectangleF result = RectangleF.Empty;
            foreach (RectangleF placed in this.placedRects)
            {
                if (placed.IntersectsWith(rect))
                {
                    if (result.IsEmpty)
                    {
                        result = placed;
                    }
                    else
                    {
                        float lz_t = System.Math.Max(result.Top,
                                                   placed.Top);
                        float lz_l = System.Math.Min(result.Left,
                                                   placed.Left);
                        float lz_b = System.Math.Min(result.Top - result.Height,
                                                   placed.Top - placed.Height);
                        float lz_r = System.Math.Max(result.Left + result.Width,
                                                   placed.Left + placed.Width);
                        result = new RectangleF(lz_l,
                                                lz_t,
                                                lz_r - lz_l,
                                                lz_t - lz_b);
                    }
                }
            }

            return result;
        }
    }
}
