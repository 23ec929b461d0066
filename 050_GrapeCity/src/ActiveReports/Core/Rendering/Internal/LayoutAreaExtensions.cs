/*
 * Extension helpers that read geometry and styling from layout areas: the default border color,
 * the textboxes under an area, the owning report, integer bounds and rounded corners. The rounding
 * helpers treat the area's content owner as an IShape, and per-corner sizes come from
 * GetCornerRounding, which doubles the radius and clamps it to the shape's width and height.
 * GetCornerRoundingsForArea returns the two corner sizes for one border, and CreateClip builds a
 * clip from the same sizes, or an ellipse, or the plain rectangle. A corner is rounded only when
 * the area carries the first or last flags for that corner's edges.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Numerics;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Extensibility.Layout.Areas;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.GraphicalRenderers;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class LayoutAreaExtensions
    {
        /// <summary>
        /// Get default border color for the rendering area.
        /// The border color depends on rendering output type (Interactive or Print).
        /// </summary>
        /// <param name="area">Area in question</param>
        /// <returns>Default border color</returns>
        public static string GetDefaultBorderColorForArea(this ILayoutArea area)
        {
            // GetStyle returns null for a null area or one whose content owner is list content, so
            // such areas make this method throw instead of returning a color.
            var style = area.GetStyle();
            if (style == null)
            {
                throw new Exception("Can't get style evaluator.");
            }

            return style.DefaultBorderColor;
        }

        /// <summary>
        /// Gets all body texboxes from render area.
        /// </summary>
        /// <param name="area">Area</param>
        /// <returns>All report item textboxes.</returns>
        public static IEnumerable<ITextBox> GetTextBoxes(this ILayoutArea area)
        {
            if (area == null)
            {
                return Enumerable.Empty<ITextBox>();
            }

            // Null Children count as no children, so leaf areas end the walk; only areas whose
            // report item is a textbox are kept.
            return area.Flatten(p => p.Children ?? Enumerable.Empty<ILayoutArea>()).Select(p => p.ReportItem).OfType<ITextBox>();
        }

        /// <summary>
        /// Get report for area.
        /// </summary>
        /// <param name="area">Area</param>
        /// <returns>Report or null</returns>
        public static IReport GetReport(this ILayoutArea area)
        {
            if (area == null)
            {
                return null;
            }

            // Sections carry their report directly; any other area reaches it through its page's
            // body area, and a body area that is not a section gives null.
            if (area is ILayoutSection section)
            {
                return section.Report;
            }

            var page = area.Page;
            if (page == null)
            {
                return null;
            }

            return (page.BodyArea as ILayoutSection)?.Report;
        }

        /// <summary>
        /// Returns rectangle for area with no fractional data.
        /// </summary>
        /// <param name="area">Area.</param>
        /// <returns>Bounds.</returns>
        public static Rect<int> Bounds(this ILayoutArea area)
        {
            // Non-cell areas are truncated toward zero by the int casts: Left 10.7 and Width 5.9
            // become 10 and 5, so the right edge moves from 16.6 to 15.
            return area is ICellArea cellArea ? cellArea.Bounds : new Rect<int>((int)area.Left, (int)area.Top, (int)area.Width, (int)area.Height);
        }

        /// <summary>
        /// Gets default rounding for specified area.
        /// </summary>
        /// <param name="area">Layout area.</param>
        /// <returns>Rounding.</returns>
        public static float GetDefaultRoundingForArea(this ILayoutArea area)
        {
            // Returns the shape's default radius in twips, not doubled as GetCornerRounding does;
            // areas not owned by a shape, or shapes without rounding, give 0.
            var rectangle = (area.ContentRange.Owner as IShape);
            if (rectangle == null || rectangle.RoundingRadius == null)
            {
                return 0;
            }

            float defaultRadius = rectangle.RoundingRadius.Default.ToTwips();
            return defaultRadius;
        }

        /// <summary>
        /// Gets rounding size for left/top or bottom/right corner.
        /// </summary>
        /// <param name="area">Layout area.</param>
        /// <param name="border">Border type.</param>
        /// <param name="defaultRadius">Rounding value to use for undefined corner rounding.</param>
        /// <returns>Rounding size.</returns>
        public static SizeF GetCornerRoundingsForArea(this ILayoutArea area, BorderType border, float defaultRadius)
        {
            var rectangle = (area.ContentRange.Owner as IShape);
            // Non-shape owners and shapes without rounding radii yield an empty size, meaning no
            // rounding on either end of the border.
            if (rectangle == null)
            {
                return SizeF.Empty;
            }

            if (rectangle.RoundingRadius == null)
            {
                return SizeF.Empty;
            }

            // The pair lists the two corners in the order a clockwise walk meets them: Top gives
            // left then right, Right gives top then bottom, Bottom gives right then left, Left
            // gives bottom then top.
            float cornerRadiusA, cornerRadiusB;
            bool isLast = false;
            bool isFirst = false;
            switch (border)
            {
                // Top and Bottom check only the horizontal first/last flags and Left and Right
                // only the vertical ones; a corner not at the flagged end gets 0.
                case BorderType.Top:
                    isLast |= area.IsLastHorizontally;
                    isFirst |= area.IsFirstHorizontally;

                    cornerRadiusA = isFirst ? rectangle.GetCornerRounding(Corner.TopLeft, defaultRadius) : 0;
                    cornerRadiusB = isLast ? rectangle.GetCornerRounding(Corner.TopRight, defaultRadius) : 0;
                    break;

                case BorderType.Left:
                    isLast |= area.IsLastVertically;
                    isFirst |= area.IsFirstVertically;

                    cornerRadiusA = isLast ? rectangle.GetCornerRounding(Corner.BottomLeft, defaultRadius) : 0;
                    cornerRadiusB = isFirst ? rectangle.GetCornerRounding(Corner.TopLeft, defaultRadius) : 0;
                    break;

                case BorderType.Right:
                    isLast |= area.IsLastVertically;
                    isFirst |= area.IsFirstVertically;

                    cornerRadiusA = isFirst ? rectangle.GetCornerRounding(Corner.TopRight, defaultRadius) : 0;
                    cornerRadiusB = isLast ? rectangle.GetCornerRounding(Corner.BottomRight, defaultRadius) : 0;
                    break;

                case BorderType.Bottom:
                    isLast |= area.IsLastHorizontally;
                    isFirst |= area.IsFirstHorizontally;

                    cornerRadiusA = isLast ? rectangle.GetCornerRounding(Corner.BottomRight, defaultRadius) : 0;
                    cornerRadiusB = isFirst ? rectangle.GetCornerRounding(Corner.BottomLeft, defaultRadius) : 0;
                    break;

                // Any other border type gets no rounding.
                default:
                    return SizeF.Empty;
            }

            return new SizeF(cornerRadiusA, cornerRadiusB);
        }

        /// <summary>
        /// Make ellipse or rounded rectangle path for the area.
        /// </summary>
        /// <param name="area">Area.</param>
        /// <param name="rectangle">Rectangle bounds.</param>
        /// <returns>Path.</returns>
        internal static Clip CreateClip(this ILayoutArea area, RectangleF rectangle)
        {
            // Sections other than the body clip to the plain rectangle without looking at the
            // content owner.
            if (area is ILayoutSection section && section.SectionType != LayoutPageSectionType.SectionBody)
            {
                return rectangle;
            }

            var shape = (area.ContentRange.Owner as IShape);
            // Areas whose content is not owned by a shape get a null clip.
            if (shape == null)
            {
                return null;
            }
            // Ellipses ignore rounding radii and are inscribed in the full rectangle.
            if (shape.ShapeStyle == ShapeStyle.Ellipse)
            {
                PathEx path = new PathEx();

                path.AddEllipse(rectangle.Left, rectangle.Top, rectangle.Width, rectangle.Height);

                return path;
            }
            else
            {
                if (shape.RoundingRadius == null)
                {
                    return null;
                }

                // With no radius defined at all, rectangles scrolling horizontally or vertically
                // still clip to their rectangle, while other shapes get a null clip.
                if (shape.RoundingRadius.TopLeft.IsUndefined &&
                    shape.RoundingRadius.TopRight.IsUndefined &&
                    shape.RoundingRadius.BottomLeft.IsUndefined &&
                    shape.RoundingRadius.BottomRight.IsUndefined &&
                    shape.RoundingRadius.Default.IsUndefined &&
                    area.ContentRange.Owner is IScrollableRectangle component &&
                    (component.Overflow == Overflow.ScrollH || component.Overflow == Overflow.ScrollV))
                {
                    return rectangle;
                }
                else if (shape.RoundingRadius.TopLeft.IsUndefined &&
                         shape.RoundingRadius.TopRight.IsUndefined &&
                         shape.RoundingRadius.BottomLeft.IsUndefined &&
                         shape.RoundingRadius.BottomRight.IsUndefined &&
                         shape.RoundingRadius.Default.IsUndefined)
                {
                    return null;
                }
                else
                {
                    // We have to convert rounding rectangle into path which can be passed 
                    //  to native Graphics.SetClip(path) method.                 
                    PathEx path = new PathEx();

                    // Corners are rounded only where the area sits at both matching outer edges,
                    // e.g. top-left needs first horizontally and first vertically; other corners
                    // stay square.
                    float defaultRadius = shape.RoundingRadius.Default.ToTwips();

                    float topLeft = area.IsFirstHorizontally && area.IsFirstVertically
                        ? shape.GetCornerRounding(Corner.TopLeft, defaultRadius)
                        : 0;

                    // The path runs clockwise from the top-left arc, which sweeps from 180 to 270
                    // degrees; the doubled value from GetCornerRounding is passed as both size
                    // arguments.
                    if (topLeft > 0)
                    {
                        path.AddArc(rectangle.Left, rectangle.Top, topLeft, topLeft, 180, 90);
                    }
                    else
                    {
                        // A zero-length line starts the figure at the top-left point so the
                        // following AddLineTo calls continue from there.
                        path.AddLine(new Vector2(rectangle.Left, rectangle.Top), new Vector2(rectangle.Left, rectangle.Top));
                    }

                    float topRight = area.IsLastHorizontally && area.IsFirstVertically
                        ? shape.GetCornerRounding(Corner.TopRight, defaultRadius)
                        : 0;

                    if (topRight > 0)
                    {
                        // The arc box is shifted left by its own size so it touches the right
                        // edge; the bottom corners shift up by their size in the same way.
                        path.AddArc(rectangle.Right - topRight, rectangle.Top, topRight, topRight, 270, 90);
                    }
                    else
                    {
                        path.AddLineTo(new Vector2(rectangle.Right, rectangle.Top));
                    }

                    float bottomRight = area.IsLastHorizontally && area.IsLastVertically
                        ? shape.GetCornerRounding(Corner.BottomRight, defaultRadius)
                        : 0;

                    if (bottomRight > 0)
                    {
                        path.AddArc(rectangle.Right - bottomRight, rectangle.Bottom - bottomRight, bottomRight, bottomRight, 0, 90);
                    }
                    else
                    {
                        path.AddLineTo(new Vector2(rectangle.Right, rectangle.Bottom));
                    }

                    float bottomLeft = area.IsFirstHorizontally && area.IsLastVertically
                        ? shape.GetCornerRounding(Corner.BottomLeft, defaultRadius)
                        : 0;

                    if (bottomLeft > 0)
                    {
                        path.AddArc(rectangle.Left, rectangle.Bottom - bottomLeft, bottomLeft, bottomLeft, 90, 90);
                    }
                    else
                    {
                        path.AddLineTo(new Vector2(rectangle.Left, rectangle.Bottom));
                    }

                    // Closing the figure joins the bottom-left end back to the top-left start.
                    path.CloseFigure();

                    return path;
                }
            }
        }

        /// <summary>
        /// Gets rounding size for corner.
        /// Value taked depending on available rounding. Undefined rounding converted to matching radius. Result rounding size limited to actual rectangle size.
        /// </summary>
        /// <param name="rectangle">Rectangle.</param>
        /// <param name="corner">Border corner.</param>
        /// <param name="defaultRadius">Undefined value radius.</param>
        /// <returns>Size.</returns>
        public static float GetCornerRounding(this IShape rectangle, Corner corner, float defaultRadius)
        {
            // Reads RoundingRadius without a null check; the callers in this class check it before
            // calling.
            Length radius;

            switch (corner)
            {
                case Corner.TopLeft:
                    radius = rectangle.RoundingRadius.TopLeft;
                    break;

                case Corner.TopRight:
                    radius = rectangle.RoundingRadius.TopRight;
                    break;

                case Corner.BottomRight:
                    radius = rectangle.RoundingRadius.BottomRight;
                    break;

                case Corner.BottomLeft:
                    radius = rectangle.RoundingRadius.BottomLeft;
                    break;
                default:
                    return 0;
            }

            // Undefined corners take the default radius, and the value is doubled, so a 144-twip
            // radius yields 288.
            float cornerRadius = (radius.IsUndefined ? defaultRadius : radius.ToTwips()) * 2;

            // Negative radii are clamped to 0.
            cornerRadius = Math.Max(0, cornerRadius);

            float width = rectangle.Width.ToTwips();
            // A non-positive width or height skips its clamp; for example 288 with width 200 and
            // height 500 becomes 200 and then stays 200.
            if (width > 0)
            {
                cornerRadius = Math.Min(width, cornerRadius);
            }

            float height = rectangle.Height.ToTwips();
            if (height > 0)
            {
                cornerRadius = Math.Min(height, cornerRadius);
            }

            return cornerRadius;
        }

        /// <summary>
        /// Border corner.
        /// </summary>
        public enum Corner
        {
            /// <summary>
            /// Top left corner.
            /// </summary>
            TopLeft,

            /// <summary>
            /// Top right corner.
            /// </summary>
            TopRight,

            /// <summary>
            /// Bottom right corner.
            /// </summary>
            BottomRight,

            /// <summary>
            /// Bottom left corner.
            /// </summary>
            BottomLeft,
        }
    }
}
