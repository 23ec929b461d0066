/*
 * Keeps the rectangles of labels already placed and moves each new label rectangle away from them.
 * PlaceWithinBounds shifts a label vertically past overlapping rectangles and rejects it with
 * RectangleF.Empty when it ends outside the allowed bounds. PlaceAlongAxis shifts it horizontally
 * and always accepts it. Both use GetCollidedBounds, which merges all placed rectangles
 * overlapping the candidate, and both record accepted results so later labels avoid earlier ones.
 * MarkerLabel uses the border pen both to enable this placement and to draw leader lines.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.Collections;
    using System.Drawing;

    internal sealed class LabelOptions
    {
        private readonly Pen2 borderLine;

        /// <summary>
        /// Grows by one entry per accepted label; nothing in this class removes entries.
        /// </summary>
        private readonly ArrayList placedBounds = new ArrayList();

        internal LabelOptions(Pen2 borderLine)
        {
            this.borderLine = borderLine;
        }

        internal LabelOptions()
        {
            this.borderLine = null;
        }

        internal Pen2 BorderLine
        {
            get
            {
                return this.borderLine;
            }
        }

        /// <summary>
        /// is called when label is being drawn
        /// shift component to avoid other labels
        /// </summary>
        /// <param name="rcc">rectangle of the label</param>
        /// <param name="bounds_ok">bounds the label has to stay within</param>
        /// <param name="rotated">specify whether area is rotated or not</param>
        internal RectangleF PlaceWithinBounds(RectangleF rcc, RectangleF bounds_ok, bool rotated)
        {
            // Without any overlap the label goes straight to the final bounds check.
            var collided_bounds = GetCollidedBounds(rcc);
            if (!collided_bounds.IsEmpty)
            {
                // The direction depends on where the merged block sits: if its Top is greater, the
                // label moves to collided.Top - collided.Height; otherwise it moves to
                // collided.Top + rcc.Height.
                if (collided_bounds.Top > rcc.Top)
                {
                    // Each pass jumps past the merged block and tests again. Passes are capped at
                    // the number of placed rectangles, so the loop ends even if overlaps remain.
                    for (var num_iterations = 0; !collided_bounds.IsEmpty && num_iterations < this.placedBounds.Count; collided_bounds = this.GetCollidedBounds(rcc))
                    {
                        num_iterations++;

                        // set bounds below the collided rectangle
                        rcc = new RectangleF(rcc.Left, collided_bounds.Top - collided_bounds.Height, rcc.Width, rcc.Height);

                        // check if label is out of the area
                        if ((rcc.Top - rcc.Height) < bounds_ok.Top)
                        {
                            // Moving left bounds_ok, so the label reverses direction from the last
                            // block and keeps stepping with a fresh pass cap.
                            rcc = new RectangleF(rcc.Left, collided_bounds.Top + rcc.Height, rcc.Width, rcc.Height);
                            collided_bounds = this.GetCollidedBounds(rcc);
                            num_iterations = 0;
                            while (!collided_bounds.IsEmpty)
                            {
                                if (num_iterations < this.placedBounds.Count)
                                {
                                    num_iterations++;
                                    rcc = new RectangleF(rcc.Left, collided_bounds.Top + rcc.Height, rcc.Width, rcc.Height);
                                    collided_bounds = this.GetCollidedBounds(rcc);
                                }
                                else
                                {
                                    break;
                                }
                            }

                            // Leaves the outer loop whatever the outcome; the final bounds check
                            // decides.
                            break;
                        }
                    }
                }
                else
                {
                    for (var num_iterations = 0; !collided_bounds.IsEmpty && num_iterations < this.placedBounds.Count; collided_bounds = this.GetCollidedBounds(rcc))
                    {
                        num_iterations++;

                        // set bounds above rectangle 
                        rcc = new RectangleF(rcc.Left, collided_bounds.Top + rcc.Height, rcc.Width, rcc.Height);

                        // check if label is out of the area
                        if (rcc.Top > (bounds_ok.Top + bounds_ok.Height))
                        {
                            // Moving past the far edge of bounds_ok reverses direction, mirroring
                            // the branch above.
                            rcc = new RectangleF(rcc.Left, collided_bounds.Top - collided_bounds.Height, rcc.Width, rcc.Height);
                            collided_bounds = this.GetCollidedBounds(rcc);
                            num_iterations = 0;
                            while (!collided_bounds.IsEmpty)
                            {
                                if (num_iterations < this.placedBounds.Count)
                                {
                                    num_iterations++;
                                    rcc = new RectangleF(rcc.Left, collided_bounds.Top - collided_bounds.Height, rcc.Width, rcc.Height);
                                    collided_bounds = this.GetCollidedBounds(rcc);
                                }
                                else
                                {
                                    break;
                                }
                            }

                            break;
                        }
                    }
                }
            }

            // Rejects the label when it reaches past bounds_ok.Top + Height (tested at Top +
            // Height, or at Top alone when rotated) or when its Top is below bounds_ok.Top.
            // Rejected rectangles are returned as Empty and not recorded.
            if (((!rotated ? rcc.Top + rcc.Height : rcc.Top) > (bounds_ok.Top + bounds_ok.Height)) || rcc.Top < bounds_ok.Top)
            {
                rcc = RectangleF.Empty;
            }
            else
            {
                this.placedBounds.Add(rcc);
            }

            return rcc;
        }

        /// <summary>
        /// Shifts the label sideways past the collided rectangles until it stops colliding, at most once per
        /// placed rectangle. Unlike PlaceWithinBounds the result is always recorded, even if
        /// collisions remain.
        /// </summary>
        internal RectangleF PlaceAlongAxis(RectangleF rcc, bool east)
        {
            var collided_bounds = this.GetCollidedBounds(rcc);
            if (!collided_bounds.IsEmpty)
            {
                if (east)
                {
                    // East moves the label to the left of the merged block; otherwise it moves to
                    // the right.
                    for (var num_iterations = 0; !collided_bounds.IsEmpty && num_iterations < this.placedBounds.Count; collided_bounds = this.GetCollidedBounds(rcc))
                    {
                        num_iterations++;

                        // set bounds left of the collided rectangle
                        rcc = new RectangleF(collided_bounds.Left - rcc.Width, rcc.Top, rcc.Width, rcc.Height);
                    }
                }
                else
                {
                    for (var num_iterations = 0; !collided_bounds.IsEmpty && num_iterations < this.placedBounds.Count; collided_bounds = this.GetCollidedBounds(rcc))
                    {
                        num_iterations++;

                        // set bounds right of the collided rectangle
                        rcc = new RectangleF(collided_bounds.Left + collided_bounds.Width, rcc.Top, rcc.Width, rcc.Height);
                    }
                }
            }

            this.placedBounds.Add(rcc);
            return rcc;
        }

        private RectangleF GetCollidedBounds(RectangleF rcc)
        {
            // Empty means nothing overlaps; a single hit is returned unchanged.
            var intersect_bounds = RectangleF.Empty;
            foreach (RectangleF bounds in this.placedBounds)
            {
                if (bounds.IntersectsWith(rcc))
                {
                    if (intersect_bounds.IsEmpty)
                    {
                        intersect_bounds = bounds;
                    }
                    else
                    {
                        // Merging takes the horizontal union. Vertically it keeps the larger Top
                        // and extends down to the smaller Top minus Height: (Top 50, H 10) and
                        // (Top 45, H 20) give Top 50 with Height 25.
                        var new_top = Math.Max(intersect_bounds.Top, bounds.Top);
                        var new_left = Math.Min(intersect_bounds.Left, bounds.Left);
                        var new_bottom = Math.Min(intersect_bounds.Top - intersect_bounds.Height, bounds.Top - bounds.Height);
                        var new_right = Math.Max(intersect_bounds.Left + intersect_bounds.Width, bounds.Left + bounds.Width);

                        intersect_bounds = new RectangleF(new_left, new_top, new_right - new_left, new_top - new_bottom);
                    }
                }
            }

            return intersect_bounds;
        }
    }
}
