/*
 * Converts corner rounding radii between model lengths in twips and pixel offsets on the smart
 * panel's rectangle glyph. It scales by the ratio of the glyph's shorter side to the item's
 * shorter side. Glyph bounds come from the adorner window inset by the handle size, and
 * grab-handle origins and diamond handle outlines are placed relative to them. Corners are also
 * read, compared and grouped by their radius expressions. A single corner is written back by
 * rebuilding the whole rounding radius with the other values kept.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Drawing;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal sealed class RectangleRoundingsEditorUtils
	{
		/// <summary>
		/// Pixel inset taken off the adorner window in GetRectangleGlyphBounds: this much on the
		/// left and right sides, and twice as much on the top and bottom.
		/// </summary>
		public const int HandleSize = 8;

		/// <summary>
		/// Pixel shift for handle origins: inward from the left, top and right edges, and outward
		/// below the bottom edge.
		/// </summary>
		public const int HandleOffset = 4;

		/// <summary>
		/// Maps a pixel radius on the glyph to a model length in the designer's unit. Example:
		/// glyph 100×60 px, shorter component side 1440 twips, radius 30 gives 30/60×1440 = 720
		/// twips, which is half an inch.
		/// </summary>
		public static Length ToDesignCornerRadius(SmartPanelBehaviorService behaviorService, ReportItemDesigner designer, int radius)
		{
			Length length = designer.ComponentWidth < designer.ComponentHeight ? designer.ComponentWidth : designer.ComponentHeight;
			Rectangle rectangleGlyphBounds = GetRectangleGlyphBounds(behaviorService);
			float num = Math.Min(rectangleGlyphBounds.Width, rectangleGlyphBounds.Height);

			return Length.FromTwips(radius / num * length.ToTwips(), GetOriginalUnit());
		}

		/// <summary>
		/// Inverse of ToDesignCornerRadius, except that it scales against the report item's own
		/// width and height.
		/// </summary>
		public static int GetCornerRadius(SmartPanelBehaviorService behaviorService, ReportItemDesigner designer, CornerType cornerType)
		{
			float num = Math.Min(designer.ReportItem.Width.ToTwips(), designer.ReportItem.Height.ToTwips());
			// A zero-sized item is treated as 1 twip so the division below stays finite.
			num = (num == 0 ? 1 : num);
			Rectangle rectangleGlyphBounds = GetRectangleGlyphBounds(behaviorService);
			float num2 = Math.Min(rectangleGlyphBounds.Width, rectangleGlyphBounds.Height);
			Length length = designer.Evaluator.EvaluateAsLength(((IReportItemDesignerHost)designer).RoundingRadius.Default);
			// All reads the Default radius, and any other corner reads its own expression.
			if (cornerType != CornerType.All)
			{
				ExpressionInfo radiusExpression = GetRadiusExpression((IReportItemDesignerHost)designer, cornerType);
				length = designer.Evaluator.EvaluateAsLength(radiusExpression);
			}
			// Example: item 1440×2880 twips, radius 360 twips, glyph 80×120 px gives 360/1440 =
			// 0.25, then ×80 = 20 px, with the int cast truncating.
			float num3 = length.ToTwips() / num;
			return (int)(num2 * num3);
		}

		public static Point GetGrabHandleOrigin(SmartPanelBehaviorService behaviorService, CornerType typeType)
		{
			Rectangle rectangleGlyphBounds = GetRectangleGlyphBounds(behaviorService);
			// All shares the top-left origin, so the single shared handle sits at that corner.
			if (typeType == CornerType.All || typeType == CornerType.TopLeft)
			{
				return new Point(HandleOffset, HandleOffset);
			}
			if (typeType == CornerType.BottomLeft)
			{
				return new Point(HandleOffset, rectangleGlyphBounds.Y + rectangleGlyphBounds.Height + HandleOffset);
			}
			if (typeType == CornerType.TopRight)
			{
				return new Point(rectangleGlyphBounds.X + rectangleGlyphBounds.Width - HandleOffset, HandleOffset);
			}
			if (typeType == CornerType.BottomRight)
			{
				return new Point(rectangleGlyphBounds.X + rectangleGlyphBounds.Width - HandleOffset, rectangleGlyphBounds.Y + rectangleGlyphBounds.Height + HandleOffset);
			}

			// Any other corner value yields Point.Empty.
			return Point.Empty;
		}

		public static Rectangle GetRectangleGlyphBounds(SmartPanelBehaviorService behaviorService)
		{
			// Empty bounds when there is no service or window, so callers that scale by its size
			// get zero.
			if (behaviorService == null || behaviorService.AdornerWindowControl == null)
			{
				return Rectangle.Empty;
			}
			Rectangle bounds = behaviorService.AdornerWindowControl.Bounds;
			bounds.Width--;
			bounds.Height--;
			// Example: window (0,0,200,100) becomes 199×99, and inflating by (-8,-16) gives (8,16)
			// with size 183×67.
			bounds.Inflate(-HandleSize, -2 * HandleSize);
			return bounds;
		}

		/// <summary>
		/// Sort order for corners: two empty expressions compare equal, an empty one comes before a
		/// set one, and two set ones compare by evaluated length.
		/// </summary>
		public static int CompareCorners(ReportComponentDesigner designer, CornerType x, CornerType y)
		{
			ExpressionInfo radiusExpression = GetRadiusExpression(designer as IReportItemDesignerHost, x);
			ExpressionInfo radiusExpression2 = GetRadiusExpression(designer as IReportItemDesignerHost, y);
			if (DesignerUtilities.IsEmptyExpression(radiusExpression) && DesignerUtilities.IsEmptyExpression(radiusExpression2))
			{
				return 0;
			}
			if (DesignerUtilities.IsEmptyExpression(radiusExpression) && !DesignerUtilities.IsEmptyExpression(radiusExpression2))
			{
				return -1;
			}
			if (!DesignerUtilities.IsEmptyExpression(radiusExpression) && DesignerUtilities.IsEmptyExpression(radiusExpression2))
			{
				return 1;
			}
			Length a = designer.Evaluator.EvaluateAsLength(radiusExpression);
			Length b = designer.Evaluator.EvaluateAsLength(radiusExpression2);

			return a.CompareTo(b);
		}

		public static ExpressionInfo GetRadiusExpression(IReportItemDesignerHost designer, CornerType cornerType)
		{
			// Starts from Default, so All or any unmatched value returns it.
			ExpressionInfo expressionInfo = designer.RoundingRadius.Default;
			if (cornerType == CornerType.TopLeft)
			{
				expressionInfo = designer.RoundingRadius.TopLeft;
			}
			if (cornerType == CornerType.TopRight)
			{
				expressionInfo = designer.RoundingRadius.TopRight;
			}
			if (cornerType == CornerType.BottomLeft)
			{
				expressionInfo = designer.RoundingRadius.BottomLeft;
			}
			if (cornerType == CornerType.BottomRight)
			{
				expressionInfo = designer.RoundingRadius.BottomRight;
			}

			return expressionInfo;
		}

		/// <summary>
		/// Sorts the caller's array in place, then splits it into runs of corners whose radii
		/// compare equal. Example: top-left and bottom-right empty and top-right set gives
		/// [[TopLeft, BottomRight], [TopRight]], with the order inside a run not fixed.
		/// </summary>
		public static List<CornerType[]> GetEqualCorners(CornerType[] type, ReportComponentDesigner designer)
		{
			Length defaultLength = designer.Evaluator.EvaluateAsLength((designer as IReportItemDesignerHost).RoundingRadius.Default);

			var listCorners = new List<CornerType[]>();
			Array.Sort(type, (x, y) => CompareCorners(designer, x, y));
			int i = 0;
			int num = 0;
			do
			{
				num++;
				// Closes the run starting at i when the array ends or the next corner differs. An
				// empty array throws here, because the first pass reads type[0].
				if (num == type.Length || CompareCorners(designer, type[i], type[num]) != 0)
				{
					CornerType[] array = new CornerType[num - i];
					Array.Copy(type, i, array, 0, num - i);
					listCorners.Add(array);
					i = num;
				}
			}
			while (num < type.Length);

			return listCorners;
		}

		/// <summary>
		/// Builds a diamond through the midpoints of the four sides. For bounds (0,0,8,8) the
		/// points are (4,0), (8,4), (4,8) and (0,4), and odd sizes truncate at the halves.
		/// </summary>
		public static GraphicsPath CreateHandleGlyphBorder(Rectangle bounds)
		{
			GraphicsPath graphicsPath = new GraphicsPath();
			graphicsPath.StartFigure();
			graphicsPath.AddLine(bounds.X + bounds.Width / 2, bounds.Y, bounds.X + bounds.Width, bounds.Y + bounds.Height / 2);
			graphicsPath.AddLine(bounds.X + bounds.Width, bounds.Y + bounds.Height / 2, bounds.X + bounds.Width / 2, bounds.Y + bounds.Height);
			graphicsPath.AddLine(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height, bounds.X, bounds.Y + bounds.Height / 2);
			graphicsPath.AddLine(bounds.X, bounds.Y + bounds.Height / 2, bounds.X + bounds.Width / 2, bounds.Y);
			graphicsPath.CloseFigure();
			return graphicsPath;
		}

		/// <summary>
		/// Centimeters when the designer culture service is registered and reports metric; inches
		/// otherwise.
		/// </summary>
		public static Length.Unit GetOriginalUnit()
		{
			if ((GlobalServices.Instance.GetService(typeof(DesignerCultureService)) is DesignerCultureService designerCultureService) && designerCultureService.IsMetric)
			{
				return Length.Unit.Centimeter;
			}
			return Length.Unit.Inch;
		}

		/// <summary>
		/// Returns the first corner whose evaluated radius is valid and positive, checked top-left,
		/// top-right, bottom-left, bottom-right, and otherwise Default.
		/// </summary>
		public static ExpressionInfo GetDefaultRadius(ReportComponentDesigner designer)
		{
			IReportItemDesignerHost host = (IReportItemDesignerHost)designer;
			Length a = designer.Evaluator.EvaluateAsLength(host.RoundingRadius.TopLeft);
			Length zero = Length.FromTwips(0, GetOriginalUnit());
			if (a > zero && a.IsValid)
			{
				return host.RoundingRadius.TopLeft;
			}
			Length checkableRadius = designer.Evaluator.EvaluateAsLength(host.RoundingRadius.TopRight);
			if (checkableRadius > zero && checkableRadius.IsValid)
			{
				return host.RoundingRadius.TopRight;
			}
			checkableRadius = designer.Evaluator.EvaluateAsLength(host.RoundingRadius.BottomLeft);
			if (checkableRadius > zero && checkableRadius.IsValid)
			{
				return host.RoundingRadius.BottomLeft;
			}
			checkableRadius = designer.Evaluator.EvaluateAsLength(host.RoundingRadius.BottomRight);
			if (checkableRadius > zero && checkableRadius.IsValid)
			{
				return host.RoundingRadius.BottomRight;
			}
			return host.RoundingRadius.Default;
		}

		public static string GetCornerPropertyName(CornerType corner)
		{
			// All and any unlisted value map to "Default", matching GetRadiusExpression.
			return corner switch
			{
				CornerType.TopLeft => "TopLeft",
				CornerType.TopRight => "TopRight",
				CornerType.BottomLeft => "BottomLeft",
				CornerType.BottomRight => "BottomRight",
				_ => "Default"
			};
		}

		internal static void SetCornersRadius(IServiceProvider serviceProvider, SmartPanelBehaviorService behaviorService, ReportItemDesigner designer, CornerType corner, ExpressionInfo radius)
		{
			// Only shape items carry a rounding radius; other items are left unchanged.
			if (designer.ReportItem is not ShapeBase shapeBase)
			{
				return;
			}
			RoundingRadius roundingRadius = shapeBase.RoundingRadius;
			// Builds a new radius that swaps in the given expression for one corner and keeps
			// Default and the other three. All is rejected with ArgumentException.
			DesignRoundingRadius designRoundingRadius = corner switch
			{
				CornerType.TopLeft => new DesignRoundingRadius(roundingRadius.Default, radius, roundingRadius.TopRight, roundingRadius.BottomLeft, roundingRadius.BottomRight),
				CornerType.TopRight => new DesignRoundingRadius(roundingRadius.Default, roundingRadius.TopLeft, radius, roundingRadius.BottomLeft, roundingRadius.BottomRight),
				CornerType.BottomLeft => new DesignRoundingRadius(roundingRadius.Default, roundingRadius.TopLeft, roundingRadius.TopRight, radius, roundingRadius.BottomRight),
				CornerType.BottomRight => new DesignRoundingRadius(roundingRadius.Default, roundingRadius.TopLeft, roundingRadius.TopRight, roundingRadius.BottomLeft, radius),
				_ => throw new ArgumentException("corner")
			};
			// Assigns through the component property instead of modifying the existing
			// RoundingRadius object.
			ComponentProperty.Create(shapeBase, "RoundingRadius").SetValue(designRoundingRadius);
		}
	}
}
