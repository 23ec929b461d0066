using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq.Expressions;
using CalroRenamics.Globalization;
using GrapeCity.ActiveReports.Controls;
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog.Rectangle
{
    /// <summary>
    /// Static helpers that map rounded-corner radii of a Shape or CrossSectionBox to handle
    /// positions on the smart panel's adorner surface and back.
    /// </summary>
    internal sealed class RectangleRoundingsEditorUtils
    {
        public const int HandleSize = 8;
        public const int HandleOffset = HandleSize/2;

        private static string GetPropertyName<T>(
            Expression<Func<T>> propertyLambda)
        {

            if (!(propertyLambda.Body is MemberExpression me))
            {
                throw new ArgumentException("Valid lambda-expression required (e.g. '() => object.Property')");
            }
            return me.Member.Name;
        }

       /// <summary>
       /// Gets the rectangles corner radius value to draw handles correspondingly to this value. The value is transformed to the design surface scale.
       /// </summary>
       /// <param name="serviceProvider">Session service provider.</param>
       /// <param name="behaviorService"> The behavior service of the designer.</param>
       /// <param name="designer">A rectangle control designer handling handles.</param>
       /// <param name="cornerType">Which handle corner value to return (corresponding to a handle if any).</param>
       /// <returns>Corresponding value in the design surface scale.</returns>
        public static int GetCornerRadius(IServiceProvider serviceProvider,
            DdrDesigner.Designers.SmartPanelBehaviorService behaviorService, ReportControlDesigner designer,
            CornerType cornerType)
        {
            var rect = GetRectangleGlyphBounds(behaviorService);
            var smallestDim = System.Math.Min(rect.Width, rect.Height);
            var cornerRadius = GetCornersRadius(designer);
            float radius = cornerRadius.Default ?? 0;
            if (cornerType != CornerType.All)
            {
                radius = GetRadius(cornerRadius, cornerType);
            }
            // The check runs after the radius lookup, so any other control type still throws here
            // rather than drawing a handle.
            if (!(designer.Control is CrossSectionBox) && !(designer.Control is Shape))
            {
                throw new ArgumentException(nameof(designer));
            }
            // A Shape radius is kept on a 0..100 scale against half of 200, so a radius of 50 on a
            // 300 px wide, 200 px high glyph area draws at 50 * 200/200 = 50 px.
            var scale = smallestDim / 200f;
            
            if (designer.Control is CrossSectionBox)
            {
                // For a CrossSectionBox the radius is in absolute units, capped at half the box's
                // smaller side so the handle never passes the middle; e.g. max 400 and radius 300
                // gives min(200, 300) = 200, drawn at 200 * smallestDim/400.
                var max = GetCrossBoxMaxRadius(serviceProvider, designer);
                radius = System.Math.Min(max/2, radius);
                scale = smallestDim / max;
            }
            
            // Truncates toward zero, so very small radii collapse onto the corner.
            return (int)(radius * scale);
        }

        internal static float GetCrossBoxMaxRadius(
            IServiceProvider serviceProvider,
            ReportControlDesigner designer)
        {
            // Starts at 0.1 so the result is never zero when no ReportDesigner is found; callers
            // divide by this value.
            float val = 0.1f;
            var host = serviceProvider.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
            if (host.GetDesigner(host.RootComponent) is ReportDesigner.ReportDesigner reportDesigner)
            {
                var itemBounds = reportDesigner.DesignerSurfaceView.GetSectionSurface((Section) designer.Control.Parent).GetControlItem(designer.Control).Bounds;
                val = System.Math.Min(itemBounds.Width, itemBounds.Height);
            }
            // Converts the item's smaller side to pixels with the horizontal DPI, then clamps to
            // 0.1..1000 so scaling never divides by zero and matches the 1000 cap in
            // SetCornersRadius.
            return System.Math.Min(1000f, System.Math.Max(0.1f, val*Globals.dpiX));
        }

        /// <summary>
       /// Gets the top left coordinates of a handle glyph.
       /// </summary>
       /// <param name="behaviorService">The Designers behavior service.</param>
       /// <param name="typeType">The corner type corresponding to a handle.</param>
        public static Point GetGrabHandleOrigin(DdrDesigner.Designers.SmartPanelBehaviorService behaviorService,
            CornerType typeType)
        {
            var rect = GetRectangleGlyphBounds(behaviorService);
            // All shares the top-left handle, so a single handle edits every corner at once.
            if (typeType is CornerType.All or CornerType.TopLeft)
            {
                return new Point(HandleOffset, HandleOffset);
            }
            if (typeType == CornerType.BottomLeft)
            {
                // Bottom handles sit a half-handle below the glyph area, in the band left by the
                // larger vertical inset.
                return new Point(HandleOffset, rect.Y  + rect.Height + HandleOffset);
            }
            if (typeType == CornerType.TopRight)
            {
                return new Point(rect.X + rect.Width - HandleOffset, HandleOffset);
            }
            if (typeType == CornerType.BottomRight)
            {
                return new Point(rect.X + rect.Width - HandleOffset, rect.Y + rect.Height + HandleOffset);
            }
            return Point.Empty;

        }

        /// <summary>
        /// Gets the area of design surface view where handles are allowed to be drawn.
        /// </summary>
        /// <param name="behaviorService">Designer's behavior service.</param>
        /// <returns>Area of design surface view where handles can be placed.</returns>
        public static System.Drawing.Rectangle GetRectangleGlyphBounds(DdrDesigner.Designers.SmartPanelBehaviorService behaviorService)
        {
            if (behaviorService == null || behaviorService.AdornerWindowControl == null)
            {
                return System.Drawing.Rectangle.Empty;
            }
            var bounds = behaviorService.AdornerWindowControl.Bounds;
            // Shrinks by one pixel so the right and bottom edges stay inside the adorner window
            // when drawn.
            bounds.Width -= 1;
            bounds.Height -= 1;
            // Insets by 8 px horizontally and 16 px vertically, leaving room for handles above and
            // below; an adorner smaller than that gives a negative size.
            bounds.Inflate(-HandleSize, -HandleSize*2);
            return bounds;
        }

        /// <summary>
        /// Compares which corner type corresponds to a bigger corner radius.
        /// </summary>
        /// <param name="designer">Rectangle control designer.</param>
        /// <param name="x">First corner type.</param>
        /// <param name="y">Second corner type.</param>
        /// <returns>Greater than 0 if first value corresponds to a bigger radius; less than 0 if smaller; 0 if corresponding two radii are equal.</returns>
        public static int CompareCorners(ReportControlDesigner designer, CornerType x, CornerType y)
        {
            var xVal = GetRadius(GetCornersRadius(designer), x);
            var yVal = GetRadius(GetCornersRadius(designer), y);
            return xVal.CompareTo(yVal);
        }

        /// <summary>
        /// Corner-specific values override Default; a null corner falls back to Default, and a null
        /// Default counts as 0. All and unknown types return the fallback.
        /// </summary>
        public static float GetRadius(CornersRadius cornersRadius, CornerType cornerType)
        {
            var radius = cornersRadius.Default ?? 0;
            if (cornerType == CornerType.TopLeft)
            {
                radius = cornersRadius.TopLeft ?? radius;
            }
            if (cornerType == CornerType.TopRight)
            {
                radius = cornersRadius.TopRight ?? radius;
            }
            if (cornerType == CornerType.BottomLeft)
            {
                radius = cornersRadius.BottomLeft ?? radius;
            }
            if (cornerType == CornerType.BottomRight)
            {
                radius = cornersRadius.BottomRight ?? radius;
            }
            return radius;
        }

        /// <summary>
        /// Gets corners grouped by the same value.
        /// </summary>
        /// <param name="type">corner type values to check among each other.</param>
        /// <param name="designer">A rectangle control designer containing corner radius values. </param>
        /// <returns>A List of corner type values grouped by an equal radius value.</returns>
        public static List<CornerType[]> GetEqualCorners(CornerType[] type, ReportControlDesigner designer)
        {
            var result = new List<CornerType[]>();
            // Sorting by radius makes equal radii adjacent so one linear pass can cut them into
            // groups; the caller's array is reordered in place.
            Array.Sort(type, (CornerType x, CornerType y) => CompareCorners(designer, x, y));
            var startIdx = 0;
            int i = 0;
            // The do-while always runs at least once, so an empty array reads type[0] and throws;
            // callers must pass at least one corner.
            do
            {
                i++;
                // A group closes at the end of the array or at the first corner whose radius
                // differs from the group's first one. E.g. radii 5,5,10 give groups [2 corners],
                // [1 corner].
                if (i == type.Length || CompareCorners(designer, type[startIdx], type[i]) != 0)
                {
                    var matched = new CornerType[i - startIdx];
                    Array.Copy(type, startIdx, matched, 0, i - startIdx);
                    result.Add(matched);
                    startIdx = i;
                }
            } while (i < type.Length);
            return result;
        }

        /// <summary>
        /// Builds a diamond through the midpoints of the bounds' edges, used as the handle outline.
        /// </summary>
        public static GraphicsPath CreateHandleGlyphBorder(System.Drawing.Rectangle bounds)
        {
            var path = new GraphicsPath();
            path.StartFigure();
            path.AddLine(
                bounds.X + bounds.Width / 2, bounds.Y, 
                bounds.X + bounds.Width, bounds.Y + bounds.Height / 2);
            path.AddLine(bounds.X + bounds.Width,
                bounds.Y + bounds.Height / 2, 
                bounds.X + bounds.Width / 2,
                bounds.Y + bounds.Height);
            path.AddLine(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height,
                bounds.X, bounds.Y + bounds.Height / 2);
            path.AddLine(bounds.X, bounds.Y + bounds.Height / 2, bounds.X + bounds.Width / 2, bounds.Y);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Sets the actual radius value for any corners depending on a handle value.
        /// </summary>
        /// <param name="serviceProvider">session service provider </param>
        /// <param name="behaviorService">The Designers behavior service.</param>
        /// <param name="designer">A rectangle control designer driving handles.</param>
        /// <param name="corner">Which corners value to be set corresponding from a handle. </param>
        /// <param name="radius">A handle's radius to be transformed from the design surface scale into a corner radius value.</param>
        /// <param name="transform">true - the provided radius size value has to be transformed into corner radius value, false - corner radius has to be set to this value. </param>
        /// <exception cref="ArgumentException"/>
        internal static void SetCornersRadius(
            IServiceProvider serviceProvider,
            DdrDesigner.Designers.SmartPanelBehaviorService behaviorService,
            ReportControlDesigner designer, CornerType corner, float radius, bool transform)
        {
            var shape = designer.Control as Shape;
            var crossSectionBox = designer.Control as CrossSectionBox;
            if (shape == null && crossSectionBox == null)
            {
                // Other control types are ignored here without error.
                return;
            }
            var cornerRadius = shape != null ? shape.RoundingRadius : crossSectionBox.Radius;
            if (transform)
            {
                var rect = GetRectangleGlyphBounds(behaviorService);
                float smallestDim = System.Math.Min(rect.Width, rect.Height);
                if (crossSectionBox != null)
                {
                    var max = GetCrossBoxMaxRadius(serviceProvider, designer);
                    // Inverse of GetCornerRadius for a CrossSectionBox: pixels * max /
                    // smallestDim, capped at 1000.
                    radius = System.Math.Min(1000, (radius*max )/smallestDim);
                }
                else
                {
                    // Inverse of the Shape scaling: pixels * 200 / smallestDim, capped at 100.
                    // E.g. 50 px on a 200 px glyph area gives 50.
                    radius = System.Math.Min(100, (radius * 200) / smallestDim);
                }
            }
            CornersRadius value;
            switch (corner)
            {
                case CornerType.TopLeft:
                    // A new CornersRadius is built each time, copying the other corners so only
                    // the dragged one changes.
                    value = new CornersRadius(cornerRadius.Default)
                    {
                        TopLeft = radius,
                        TopRight = cornerRadius.TopRight,
                        BottomLeft = cornerRadius.BottomLeft,
                        BottomRight = cornerRadius.BottomRight
                    };
                    break;
                case CornerType.TopRight:
                    value = new CornersRadius(cornerRadius.Default)
                    {
                        TopLeft = cornerRadius.TopLeft,
                        TopRight = radius,
                        BottomLeft = cornerRadius.BottomLeft,
                        BottomRight = cornerRadius.BottomRight
                    };
                    break;
                case CornerType.BottomLeft:
                    value = new CornersRadius(cornerRadius.Default)
                    {
                        TopLeft = cornerRadius.TopLeft,
                        TopRight = cornerRadius.TopRight,
                        BottomLeft = radius,
                        BottomRight = cornerRadius.BottomRight
                    };
                    break;
                case CornerType.BottomRight:
                    value = new CornersRadius(cornerRadius.Default)
                    {
                        TopLeft = cornerRadius.TopLeft,
                        TopRight = cornerRadius.TopRight,
                        BottomLeft = cornerRadius.BottomLeft,
                        BottomRight = radius
                    };
                    break;
                // All is rejected here, so setting every corner at once must go through each
                // corner in turn.
                default:
                    {
                        throw new ArgumentException(nameof(corner));
                    }
            }
            DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty property = null;
            string name = null;

            if (shape != null)
            {
                // The property name is taken from a lambda so the setter stays tied to the member
                // if it is renamed.
                name =
                    GetPropertyName<CornersRadius>(
                        () => shape.RoundingRadius);
                property = DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(shape, name);
            }
            if (crossSectionBox != null)
            {
                name =
                    GetPropertyName<CornersRadius>(
                        () => crossSectionBox.Radius);
                property = DdrDesigner.Services.UI.DesignerActionUI.Controls.ComponentProperty.Create(crossSectionBox, name);
            }
            if (name != null)
            {
                // Writing through ComponentProperty rather than the field directly lets the
                // designer see the change.
                property.SetValue(value);
            }
            else
            {
                throw new ArgumentException(
                    "Property hasn't been set. Please check that designer.Control is either Shape or CrossSectionBox.");
            }
        }

        /// <summary>
        /// Gets the current CornersRadius values of the control.
        /// </summary>
        /// <param name="designer"> Rectangle control designer containing the corner radius values.</param>
        /// <returns>Corner radius value.</returns>
        internal static CornersRadius GetCornersRadius(ReportControlDesigner designer)
        {
            if (designer.Control is not Shape shape)
            {
                if (designer.Control is not CrossSectionBox box)
                {
                    return default(CornersRadius);
                }
                return box.Radius;
            }
            return shape.RoundingRadius;
        }

        /// <summary>
        /// Returns the first set corner in the order TopLeft, TopRight, BottomLeft, BottomRight,
        /// else Default, else 0.
        /// </summary>
        public static float GetDefaultRadius(ReportControlDesigner designer)
        {
            var rad = GetCornersRadius(designer);
            var topLeft = rad.TopLeft;
            var topRight = rad.TopRight;
            var bottomLeft = rad.BottomLeft;
            var bottomRight = rad.BottomRight;
            if (topLeft != null)
            {
                return (float)topLeft;
            }
            if (topRight != null)
            {
                return (float)topRight;
            }
            if (bottomLeft != null)
            {
                return (float)bottomLeft;
            }
            if (bottomRight != null)
            {
                return (float)bottomRight;
            }
            return rad.Default ?? 0;
        }
    }    
}
