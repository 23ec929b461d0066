/*
 * Static helpers that convert between a rounded shape's stored radius expressions and the pixel
 * geometry of the preview window, and that read, compare and write the radius of each corner. The
 * scale between the two maps the shorter side of the preview rectangle onto the shorter side of
 * the report item. Lengths use centimeters or inches depending on the designer culture service.
 * Writes replace the whole RoundingRadius value through ComponentProperty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class RectangleRoundingsEditorUtils
	{
		/// <summary>
		/// Grab-handle size in pixels; the offset is half of it, 4 pixels.
		/// </summary>
		public const int HandleSize = 8;
		public const int HandleOffset = HandleSize / 2;

		/// <summary>
		/// Turns a pixel radius into a length: pixels divided by the shorter glyph side, times the
		/// item's shorter side. For example, with glyph bounds of 184x68 px, a 2in by 1in item
		/// (1440 twips shorter side) and a value of 17 px, the result is 17/68*1440 = 360 twips, or
		/// 0.25in.
		/// </summary>
		public static Length ToDesignCornerRadius(SmartPanelBehaviorService behaviorService, ReportItemDesigner designer, int value)
		{
			var boundsSize = designer.ComponentWidth < designer.ComponentHeight
								? designer.ComponentWidth
								: designer.ComponentHeight;

			var bounds = GetRectangleGlyphBounds(behaviorService);
			float minGlyphSize = Math.Min(bounds.Width, bounds.Height);
			return Length.FromTwips(value / minGlyphSize * boundsSize.ToTwips(), GetOriginalUnit());
		}

		/// <summary>
		/// Inverse of ToDesignCornerRadius, truncated to whole pixels: 360 twips / 1440 * 68 gives
		/// 17. An item with a zero side uses 1 twip to avoid dividing by zero. All uses the Default
		/// radius.
		/// </summary>
		public static int GetCornerRadius(SmartPanelBehaviorService behaviorService, ReportItemDesigner designer, CornerType cornerType)
		{
			var minSize = Math.Min(designer.ReportItem.Width.ToTwips(), designer.ReportItem.Height.ToTwips());
			minSize = minSize == 0f ? 1f : minSize;
			var bounds = GetRectangleGlyphBounds(behaviorService);
			var minGlyphSize = Math.Min(bounds.Width, bounds.Height);
			Length cornerRadius = designer.Evaluator.EvaluateAsLength(((IRoundingRadiusHolder)designer).RoundingRadius.Default);
			if (cornerType != CornerType.All)
			{
				ExpressionInfo radius = GetRadiusExpression((IRoundingRadiusHolder)designer, cornerType);
				cornerRadius = designer.Evaluator.EvaluateAsLength(radius);
			}
			var round = cornerRadius.ToTwips() / minSize;
			int value = (int)(minGlyphSize * round);
			return value;
		}

		/// <summary>
		/// The All handle shares the top-left position. Top handles sit at y = HandleOffset and
		/// bottom handles HandleOffset below the glyph bounds' bottom edge. Right handles sit
		/// HandleOffset left of the right edge. Any other corner value gives Point.Empty.
		/// </summary>
		public static Point GetGrabHandleOrigin(SmartPanelBehaviorService behaviorService, CornerType cornerType)
		{
			Rectangle bounds = GetRectangleGlyphBounds(behaviorService);
			if (cornerType == CornerType.All || cornerType == CornerType.TopLeft)
				return new Point(HandleOffset, HandleOffset);
			if (cornerType == CornerType.BottomLeft)
				return new Point(HandleOffset, bounds.Y + bounds.Height + HandleOffset);
			if (cornerType == CornerType.TopRight)
				return new Point(bounds.X + bounds.Width - HandleOffset, HandleOffset);
			if (cornerType == CornerType.BottomRight)
				return new Point(bounds.X + bounds.Width - HandleOffset, bounds.Y + bounds.Height + HandleOffset);
			return Point.Empty;
		}

		/// <summary>
		/// Shrinks the adorner window by one pixel so that the right and bottom edges fall inside
		/// it. It then insets by HandleSize on the left and right and by twice HandleSize on the
		/// top and bottom. For example, a 201x101 window at the origin gives (8, 16, 184, 68).
		/// Returns Rectangle.Empty when there is no adorner window.
		/// </summary>
		public static Rectangle GetRectangleGlyphBounds(SmartPanelBehaviorService behaviorService)
		{
			if (behaviorService == null || behaviorService.AdornerWindowControl == null)
				return Rectangle.Empty;
			var bounds = behaviorService.AdornerWindowControl.Bounds;
			bounds.Width -= 1;
			bounds.Height -= 1;
			bounds.Inflate(-HandleSize, -2 * HandleSize);
			return bounds;
		}

		/// <summary>
		/// Empty expressions sort before non-empty ones, and two empty expressions compare equal;
		/// otherwise the evaluated lengths are compared.
		/// </summary>
		public static int CompareCorners(ReportComponentDesigner designer, CornerType corner1, CornerType corner2)
		{
			var radius1 = GetRadiusExpression(designer as IRoundingRadiusHolder, corner1);
			var radius2 = GetRadiusExpression(designer as IRoundingRadiusHolder, corner2);

			if (ReportDesignHelpers.IsEmptyExpression(radius1)
				&& ReportDesignHelpers.IsEmptyExpression(radius2))
				return 0;

			if (ReportDesignHelpers.IsEmptyExpression(radius1) && !ReportDesignHelpers.IsEmptyExpression(radius2))
				return -1;

			if (!ReportDesignHelpers.IsEmptyExpression(radius1) && ReportDesignHelpers.IsEmptyExpression(radius2))
				return 1;

			Length r1 = designer.Evaluator.EvaluateAsLength(radius1);
			Length r2 = designer.Evaluator.EvaluateAsLength(radius2);

			return r1.CompareTo(r2);
		}

		/// <summary>
		/// All, and any value that is not one of the four corners, maps to the Default expression.
		/// </summary>
		public static ExpressionInfo GetRadiusExpression(IRoundingRadiusHolder roundedShapeDesigner, CornerType cornerType)
		{
			var radius = roundedShapeDesigner.RoundingRadius.Default;
			if (cornerType == CornerType.TopLeft)
				radius = roundedShapeDesigner.RoundingRadius.TopLeft;
			if (cornerType == CornerType.TopRight)
				radius = roundedShapeDesigner.RoundingRadius.TopRight;
			if (cornerType == CornerType.BottomLeft)
				radius = roundedShapeDesigner.RoundingRadius.BottomLeft;
			if (cornerType == CornerType.BottomRight)
				radius = roundedShapeDesigner.RoundingRadius.BottomRight;
			return radius;
		}

		/// <summary>
		/// Groups corners with equal radii into runs after sorting, returned in ascending radius
		/// order. For example, with TL=0.2in, TR=0.2in and BL and BR empty, the array becomes [BL,
		/// BR, TL, TR] and yields {BL, BR} and {TL, TR}. A single group means all four corners are
		/// equal.
		/// </summary>
		public static List<CornerType[]> GetEqualCorners(CornerType[] corners, ReportComponentDesigner designer)
		{
			var defaultRadius =
				designer.Evaluator.EvaluateAsLength(((IRoundingRadiusHolder)designer).RoundingRadius.Default);

			var equalCorners = new List<CornerType[]>();

			// Sorts the caller's array in place, so the caller sees the new order.
			Array.Sort(corners, (corner1, corner2) => CompareCorners(designer, corner1, corner2));
			var startPos = 0;
			var currentPos = 0;
			do
			{
				currentPos++;
				if (currentPos == corners.Length
					|| CompareCorners(designer, corners[startPos], corners[currentPos]) != 0)
				{
					var corner = new CornerType[currentPos - startPos];
					Array.Copy(corners, startPos, corner, 0, currentPos - startPos);
					equalCorners.Add(corner);
					startPos = currentPos;
				}

			} while (currentPos < corners.Length);
			return equalCorners;
		}

		/// <summary>
		/// Builds a diamond through the midpoints of the rectangle's four sides, running clockwise
		/// from the top middle.
		/// </summary>
		public static GraphicsPath CreateHandleGlyphBorder(
			Rectangle drawingRectangle)
		{
			var pathBounds = new GraphicsPath();
			pathBounds.StartFigure();
			pathBounds.AddLine(drawingRectangle.X
						+ drawingRectangle.Width / 2,
						drawingRectangle.Y,
						drawingRectangle.X + drawingRectangle.Width,
						drawingRectangle.Y + drawingRectangle.Height / 2);
			pathBounds.AddLine(drawingRectangle.X + drawingRectangle.Width,
						drawingRectangle.Y + drawingRectangle.Height / 2,
						drawingRectangle.X + drawingRectangle.Width / 2,
						drawingRectangle.Y + drawingRectangle.Height);
			pathBounds.AddLine(drawingRectangle.X + drawingRectangle.Width / 2,
						drawingRectangle.Y + drawingRectangle.Height,
						drawingRectangle.X,
						drawingRectangle.Y + drawingRectangle.Height / 2);
			pathBounds.AddLine(drawingRectangle.X,
						drawingRectangle.Y + drawingRectangle.Height / 2,
						drawingRectangle.X + drawingRectangle.Width / 2,
						drawingRectangle.Y);
			pathBounds.CloseFigure();
			return pathBounds;
		}

		/// <summary>
		/// Centimeters only when a DesignerCultureService is registered and reports a metric
		/// culture; inches otherwise.
		/// </summary>
		public static Length.Unit GetOriginalUnit()
		{
			if (GlobalServices.Instance.GetService(typeof(DesignerCultureService)) is DesignerCultureService designerCultureSvc)
			{
				if (designerCultureSvc.IsMetric)
				{
					return Length.Unit.Centimeters;
				}
			}
			return Length.Unit.Inches;
		}

		/// <summary>
		/// Returns the first corner expression, in top-left, top-right, bottom-left, bottom-right
		/// order, whose evaluated length is valid and positive. If there is none, it returns the
		/// Default expression, which may be empty.
		/// </summary>
		public static ExpressionInfo GetDefaultRadius(ReportComponentDesigner designer)
		{
			var suitableDesigner = (IRoundingRadiusHolder)designer;
			var topLeft = designer.Evaluator.EvaluateAsLength(suitableDesigner.RoundingRadius.TopLeft);
			var length = Length.FromTwips(0f, GetOriginalUnit());
			if (topLeft > length && topLeft.IsValid)
				return suitableDesigner.RoundingRadius.TopLeft;

			var topRight =
				designer.Evaluator.EvaluateAsLength(suitableDesigner.RoundingRadius.TopRight);
			if (topRight > length && topRight.IsValid)
				return suitableDesigner.RoundingRadius.TopRight;

			var bottomLeft =
				designer.Evaluator.EvaluateAsLength(suitableDesigner.RoundingRadius.BottomLeft);
			if (bottomLeft > length && bottomLeft.IsValid)
				return suitableDesigner.RoundingRadius.BottomLeft;

			var bottomRight =
				designer.Evaluator.EvaluateAsLength(suitableDesigner.RoundingRadius.BottomRight);
			if (bottomRight > length && bottomRight.IsValid)
				return suitableDesigner.RoundingRadius.BottomRight;

			var defaultRadius = suitableDesigner.RoundingRadius.Default;
			return defaultRadius;
		}

		/// <summary>
		/// Any value other than the four corners, including All, maps to "Default".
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
				default:
					return "Default";
			}
		}

		/// <summary>
		/// Items that are not ShapeBase are ignored. A new DesignRoundingRadius copies Default and
		/// the other three corners and replaces only the chosen corner. Only the four single
		/// corners are accepted; All or any other value throws ArgumentException.
		/// </summary>
		internal static void SetCornersRadius(IServiceProvider provider, SmartPanelBehaviorService behaviorService, ReportItemDesigner designer, CornerType cornerType, ExpressionInfo expressionInfo)
		{
			if (!(designer.ReportItem is ShapeBase reportItem))
			{
				return;
			}
			var oldExpr = reportItem.RoundingRadius;
			DesignRoundingRadius newRadius;
			switch (cornerType)
			{
				case CornerType.TopLeft:
					newRadius = new DesignRoundingRadius(oldExpr.Default, expressionInfo,
						oldExpr.TopRight, oldExpr.BottomLeft, oldExpr.BottomRight);
					break;
				case CornerType.TopRight:
					newRadius = new DesignRoundingRadius(oldExpr.Default, oldExpr.TopLeft,
						expressionInfo, oldExpr.BottomLeft, oldExpr.BottomRight);
					break;
				case CornerType.BottomLeft:
					newRadius = new DesignRoundingRadius(oldExpr.Default, oldExpr.TopLeft,
								   oldExpr.TopRight, expressionInfo, oldExpr.BottomRight);
					break;
				case CornerType.BottomRight:
					newRadius = new DesignRoundingRadius(oldExpr.Default,
								   oldExpr.TopLeft, oldExpr.TopRight, oldExpr.BottomLeft, expressionInfo);
					break;
				default:
					throw new ArgumentException("corner");
			}

			// Sets the whole RoundingRadius value through ComponentProperty instead of changing
			// the existing object.
			ComponentProperty.Create(reportItem, "RoundingRadius").SetValue(newRadius);
		}
	}
}
