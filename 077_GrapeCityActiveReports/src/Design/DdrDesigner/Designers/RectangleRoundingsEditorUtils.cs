/*
 * Static helpers shared by the roundings editor and its glyphs. They convert radii between report
 * lengths and preview pixels, place handles inside the adorner control, and read, compare and
 * group an IRoundingRadiusHolder's corner expressions. They also write one corner back as a new
 * DesignRoundingRadius. Pixel geometry always comes from GetRectangleGlyphBounds, and new lengths
 * are created in the unit GetOriginalUnit picks, so both conversion directions share the same
 * frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal sealed class RectangleRoundingsEditorUtils
    {
        /// <summary>
        /// HandleSize shrinks the adorner bounds in GetRectangleGlyphBounds; HandleOffset shifts
        /// handle origins away from the edges of the preview rectangle.
        /// </summary>
        public const int HandleSize = 8;
        public const int HandleOffset = 4;

        /// <summary>
        /// Turns a preview-pixel radius back into a report length, the reverse of GetCornerRadius.
        /// The radius is first taken as a fraction of the preview's smaller side and then applied
        /// to the item's smaller side. Example: 20 px on a preview whose smaller side is 80 px
        /// gives 0.25; on an item whose smaller side is 1440 twips this gives 360 twips, which is
        /// 0.25 in.
        /// </summary>
        public static Length ToDesignCornerRadius(SmartPanelBehaviorService behavior, ReportItemDesigner designer, int intCornerRadius)
        {
            var smallerLength = designer.ComponentWidth < designer.ComponentHeight ? designer.ComponentWidth : designer.ComponentHeight;
            var panelRect = GetRectangleGlyphBounds(behavior);
            float smallerSideLength = Math.Min(panelRect.Width, panelRect.Height);
            var intSmallerLength = smallerLength.ToTwips();
            var multipler = intCornerRadius / smallerSideLength;
            var cornerRadius = Length.FromTwips(multipler * intSmallerLength, GetOriginalUnit());
            return cornerRadius;
        }

        /// <summary>
        /// Scales the corner's evaluated radius by the ratio between the preview's smaller side and
        /// the item's smaller side, giving a pixel radius. A zero-size item is treated as 1 so the
        /// division cannot be by zero. CornerType.All reads the Default expression.
        /// </summary>
        public static int GetCornerRadius(SmartPanelBehaviorService behavior, ReportItemDesigner designer, CornerType cornerType)
        {
            var intCornerRadius = Math.Min(designer.ReportItem.Width.ToTwips(), designer.ReportItem.Height.ToTwips());
            intCornerRadius = intCornerRadius == 0 ? 1 : intCornerRadius;
            var panelRect = GetRectangleGlyphBounds(behavior);
            var smallerSideLength = Math.Min(panelRect.Width, panelRect.Height);
            var radius = designer.Evaluator.EvaluateAsLength(((IRoundingRadiusHolder)designer).RoundingRadius.Default);
            if (cornerType != CornerType.All)
            {
                var expr = GetRadiusExpression((IRoundingRadiusHolder)designer, cornerType);

                radius = designer.Evaluator.EvaluateAsLength(expr);
            }
            var newRadius = radius.ToTwips() / intCornerRadius;
            var res = (int)(smallerSideLength * newRadius);
            return res;
        }

        /// <summary>
        /// TopLeft and All share a fixed origin. The other corners are placed relative to the glyph
        /// bounds, with bottom handles HandleOffset below the bottom edge and right handles
        /// HandleOffset inside the right edge. Any other value gives Point.Empty.
        /// </summary>
        public static Point GetGrabHandleOrigin(SmartPanelBehaviorService behavior, CornerType cornerType)
        {
            var panelRect = GetRectangleGlyphBounds(behavior);
            if (cornerType == CornerType.All || cornerType == CornerType.TopLeft)
            {
                return new Point(HandleOffset, HandleOffset);
            }
            if (cornerType == CornerType.BottomLeft)
            {
                return new Point(HandleOffset, panelRect.Y + panelRect.Height + HandleOffset);
            }
            if (cornerType == CornerType.TopRight)
            {
                return new Point(panelRect.X + panelRect.Width - HandleOffset, HandleOffset);
            }
            if (cornerType == CornerType.BottomRight)
            {
                return new Point(panelRect.X + panelRect.Width - HandleOffset, panelRect.Y + panelRect.Height + HandleOffset);
            }
            return Point.Empty;
        }

        /// <summary>
        /// Inflate with negative values shrinks every side. Example: an adorner at 0,0 sized
        /// 200x100 first becomes 199x99, then 8 px is taken from left and right and 16 px from top
        /// and bottom, giving 8,16 sized 183x67. A missing service or control gives
        /// Rectangle.Empty.
        /// </summary>
        public static Rectangle GetRectangleGlyphBounds(SmartPanelBehaviorService behavior)
        {
            if (behavior == null || behavior.AdornerWindowControl == null) return Rectangle.Empty;
            Rectangle bounds = behavior.AdornerWindowControl.Bounds;
            bounds.Width -= 1;
            bounds.Height -= 1;
            bounds.Inflate(-HandleSize, -2 * HandleSize);
            return bounds;
        }

        /// <summary>
        /// Empty expressions order before non-empty ones, and two empty expressions are equal; only
        /// when both are set are their evaluated lengths compared.
        /// </summary>
        public static int CompareCorners(ReportComponentDesigner designer, CornerType corner1, CornerType corner2)
        {
            var expr1 = GetRadiusExpression(designer as IRoundingRadiusHolder, corner1);
            var expr2 = GetRadiusExpression(designer as IRoundingRadiusHolder, corner2);
            if (DesignerHelpers.IsEmptyExpression(expr1))
            {
                if (DesignerHelpers.IsEmptyExpression(expr2))
                {
                    return 0;
                }
            }
            if (DesignerHelpers.IsEmptyExpression(expr1) && !DesignerHelpers.IsEmptyExpression(expr2))
            {
                return -1;
            }
            if (!DesignerHelpers.IsEmptyExpression(expr1) && DesignerHelpers.IsEmptyExpression(expr2))
            {
                return 1;
            }
            var expr1Value = designer.Evaluator.EvaluateAsLength(expr1);
            var expr2Value = designer.Evaluator.EvaluateAsLength(expr2);
            return expr1Value.CompareTo(expr2Value);
        }

        /// <summary>
        /// CornerType.All, and any value that is not one of the four corners, returns the Default
        /// expression. An empty corner expression is returned as it is, without falling back to
        /// Default.
        /// </summary>
        public static ExpressionInfo GetRadiusExpression(IRoundingRadiusHolder cui, CornerType cornerType)
        {
            var expr = cui.RoundingRadius.Default;
            if (cornerType == CornerType.TopLeft)
            {
                expr = cui.RoundingRadius.TopLeft;
            }
            if (cornerType == CornerType.TopRight)
            {
                expr = cui.RoundingRadius.TopRight;
            }
            if (cornerType == CornerType.BottomLeft)
            {
                expr = cui.RoundingRadius.BottomLeft;
            }
            if (cornerType == CornerType.BottomRight)
            {
                expr = cui.RoundingRadius.BottomRight;
            }
            return expr;
        }

        /// <summary>
        /// Sorts the caller's array in place with CompareCorners, then cuts it into runs of equal
        /// radii. Example: TopLeft 0.2 in, BottomLeft 0.2 in and the other two empty sort as the
        /// two empty corners followed by the two 0.2 in corners, giving two groups. A single group
        /// means all corners compare equal.
        /// </summary>
        public static List<CornerType[]> GetEqualCorners(CornerType[] corners, ReportComponentDesigner designer)
        {
            var defaultCornerRadius = designer.Evaluator.EvaluateAsLength(((IRoundingRadiusHolder)designer).RoundingRadius.Default);
            var cornersList = new List<CornerType[]>();
            Array.Sort(corners, (c, h) => CompareCorners(designer, c, h));

            var startIndex = 0;
            var endIndex = 0;
            do
            {
                ++endIndex;

                // add the selected group of corners if needed
                if (endIndex == corners.Length || CompareCorners(designer, corners[startIndex], corners[endIndex]) != 0)
                {
                    var result = new CornerType[endIndex - startIndex];
                    Array.Copy(corners, startIndex, result, 0, endIndex - startIndex);
                    cornersList.Add(result);

                    // move to the next pair
                    startIndex = endIndex;
                }
            } while (endIndex < corners.Length);
            return cornersList;
        }

        /// <summary>
        /// Builds a closed diamond through the midpoints of the rectangle's four sides.
        /// </summary>
        public static GraphicsPath CreateHandleGlyphBorder(Rectangle rect)
        {
            var path = new GraphicsPath();
            path.StartFigure();
            path.AddLine(rect.X + rect.Width / 2, rect.Y, rect.X + rect.Width, rect.Y + rect.Height / 2);
            path.AddLine(rect.X + rect.Width, rect.Y + rect.Height / 2, rect.X + rect.Width / 2, rect.Y + rect.Height);
            path.AddLine(rect.X + rect.Width / 2, rect.Y + rect.Height, rect.X, rect.Y + rect.Height / 2);
            path.AddLine(rect.X, rect.Y + rect.Height / 2, rect.X + rect.Width / 2, rect.Y);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Centimeters when the designer culture service reports metric; inches otherwise,
        /// including when the service is not registered.
        /// </summary>
        public static Length.Unit GetOriginalUnit()
        {
            var _cultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
            if (_cultureService != null)
            {
                if (_cultureService.IsMetric)
                {
                    return Length.Unit.Centimeters;
                }
            }
            return Length.Unit.Inches;
        }

        /// <summary>
        /// Returns the expression, not the value, of the first corner in TopLeft, TopRight,
        /// BottomLeft, BottomRight order whose evaluated length is valid and positive. If none
        /// qualifies, the Default expression is returned.
        /// </summary>
        public static ExpressionInfo GetDefaultRadius(ReportComponentDesigner designer)
        {
            var uiObject = (IRoundingRadiusHolder)designer;
            var topLeftRadius = designer.Evaluator.EvaluateAsLength(uiObject.RoundingRadius.TopLeft);
            var lengthedDefaultCornerRadius = Length.FromTwips(0, GetOriginalUnit());
            if (topLeftRadius > lengthedDefaultCornerRadius && topLeftRadius.IsValid)
            {
                return uiObject.RoundingRadius.TopLeft;
            }

            var topRightRadius = designer.Evaluator.EvaluateAsLength(uiObject.RoundingRadius.TopRight);
            if (topRightRadius > lengthedDefaultCornerRadius && topRightRadius.IsValid)
            {
                return uiObject.RoundingRadius.TopRight;
            }
            var bottomLeftRadius = designer.Evaluator.EvaluateAsLength(uiObject.RoundingRadius.BottomLeft);
            if (bottomLeftRadius > lengthedDefaultCornerRadius && bottomLeftRadius.IsValid)
            {
                return uiObject.RoundingRadius.BottomLeft;
            }

            var bottomRightRadius = designer.Evaluator.EvaluateAsLength(uiObject.RoundingRadius.BottomRight);
            if (bottomRightRadius > lengthedDefaultCornerRadius && bottomRightRadius.IsValid)
            {
                return uiObject.RoundingRadius.BottomRight;
            }
            return uiObject.RoundingRadius.Default;
        }

        /// <summary>
        /// Maps a corner to the matching RoundingRadius property name; All and any unknown value
        /// map to "Default".
        /// </summary>
        public static string GetCornerPropertyName(CornerType cornerType)
        {
            switch (cornerType)
            {
                case CornerType.TopLeft:
                    return "TopLeft";
                case CornerType.TopRight:
                    return "TopRight";
                case CornerType.BottomLeft:
                    return "BottomLeft";
                case CornerType.BottomRight:
                    return "BottomRight";
                case CornerType.All:
                default:
                    return "Default";
            }
        }

        /// <summary>
        /// Items that are not ShapeBase are left untouched. The new DesignRoundingRadius copies the
        /// Default value and the other three corners and replaces only the requested one. It is
        /// then set as a whole through ComponentProperty. A value other than the four single
        /// corners reaches the default branch and throws ArgumentException.
        /// </summary>
        internal static void SetCornersRadius(IServiceProvider serviceProvider, SmartPanelBehaviorService behavior, ReportItemDesigner designer,
            CornerType cornerType, ExpressionInfo expr)
        {
            var shape = designer.ReportItem as ShapeBase;
            if (shape == null)
                return;
            var defaultRadius = shape.RoundingRadius;
            DesignRoundingRadius newRadius;
            switch (cornerType)
            {
                case CornerType.TopLeft:
                    newRadius = new DesignRoundingRadius(defaultRadius.Default, expr, defaultRadius.TopRight, defaultRadius.BottomLeft, defaultRadius.BottomRight);
                    break;

                case CornerType.TopRight:
                    newRadius = new DesignRoundingRadius(defaultRadius.Default, defaultRadius.TopLeft, expr, defaultRadius.BottomLeft, defaultRadius.BottomRight);
                    break;

                case CornerType.BottomLeft:
                    newRadius = new DesignRoundingRadius(defaultRadius.Default, defaultRadius.TopLeft, defaultRadius.TopRight, expr, defaultRadius.BottomRight);
                    break;

                case CornerType.BottomRight:
                    newRadius = new DesignRoundingRadius(defaultRadius.Default, defaultRadius.TopLeft, defaultRadius.TopRight, defaultRadius.BottomLeft, expr);
                    break;

                default:
                    throw new ArgumentException("corner");
            }
            var prop = ComponentProperty.Create(shape, "RoundingRadius");
            prop.SetValue(newRadius);
        }
    }
}
