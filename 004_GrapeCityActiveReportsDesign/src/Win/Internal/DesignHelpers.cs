/*
 * Collects menu command text, property descriptions, command group GUID strings and command ids
 * for the bullet chart and sparkline commands, plus static helpers for designers.
 * GetClientRectangle uses GetAdjustedWidth to shrink a glyph's bounds to the area inside its
 * borders. CheckIfExpressionIsBad warns about page-number globals used outside a page header or
 * footer. It finds that host through IsHostInType, which walks up the parent chain, and
 * GetBaseParent walks the same chain.
 */
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class DesignHelpers
	{
		public const string BulletChartEditRangeCommand = "Edit Range...";
		public const string BulletChartOrientationCommand = "Orientation";
		public const string BulletChartHorizontalOrientationCommand = "Horizontal";
		public const string BulletChartVerticalOrientationCommand = "Vertical";
		public const string BulletChartRange1ValuePropertyDescription = "Gets or sets the bad/satisfactory boundary.";
		public const string BulletChartRange2ValuePropertyDescription = "Gets or sets the satisfactory/good boundary.";

		public const string SparklineEditGroupCommand = "Edit Group...";
		public const string SparklineTypeCommand = "Sparkline Type";
		public const string SparklineLineTypeCommand = "Line";
		public const string SparklineAreaTypeCommand = "Area";
		public const string SparklineStackedBarTypeCommand = "Stacked Bar";
		public const string SparklineColumnsTypeCommand = "Columns";
		public const string SparklineWhiskersTypeCommand = "Whiskers";

		public const string SparklineDataSetPropertyDescription = "The dataset to use for this data region.";
		public const string SparklineSeriesValuePropertyDescription = "Gets or sets the expression to use for series values.";
		public const string SparklineDataSetParametersPropertyDescription = "The collection of parameters to pass to the dataset.";
		public const string SparklineFiltersPropertyDescription = "A collection of filters to apply to the data region.";
		public const string SparklineInteractiveFiltersPropertyDescription = "A collection of interactive filters to apply to the data region.";

		public const string VSStandardMenuGroupGuidString = "5efc7975-14bc-11cf-9b2b-00aa00573819";
		public const string ReportsUICommandsGroupGuidString = "2D90350B-D0EE-4198-ABAD-5F731569A074";

		public const int cmdidCut = 0x10;
		public const int cmdidDelete = 0x11;
		public const int cmdidPaste = 0x1a;

		public const string BulletUIContextGuidString = "ea2237e6-fad2-4c38-9786-96f743cf34aa";
		public const int cmdidEditRange = 0x0161;
		public const int cmdidOrientation = 0x0A;
		public const int cmdidHorzOrientation = 0x0162;
		public const int cmdidVertOrientation = 0x0163;

		public const string SparklineUIContextGuidString = "ea2237e6-fad2-4c38-9786-96f743cf34ab";
		public const int cmdidEditGroup = 0x0164;
		public const int cmdidEditFilters = 0xF017;
		public const int cmdidEditInteractiveFilters = 0xF026;
		/// <summary>
		/// Shares the value 0x0A with cmdidOrientation; the two are listed under different UI
		/// context GUID strings.
		/// </summary>
		public const int cmdidSparklineType = 0x0A;
		public const int cmdidSparklineLineType = 0x165;
		public const int cmdidSparklineAreaType = 0x166;
		public const int cmdidSparklineStackedBarType = 0x167;
		public const int cmdidSparklineColumnsType = 0x168;
		public const int cmdidSparklinewhiskersType = 0x169;

		/// <summary>
		/// An expression made of two double quotes, an empty string literal, which
		/// IsEmptyExpression treats as empty.
		/// </summary>
		public const string EmptyExpression = "\"\"";

		/// <summary>
		/// Joins with a dot: ("Style", "Color") gives "Style.Color", and a null part concatenates
		/// as empty, so (null, "Color") gives ".Color".
		/// </summary>
		public static string CombinePropertyName(string prefix, string name)
		{
			return prefix + "." + name;
		}

		/// <summary>
		/// Returns an empty rectangle when the designer or its glyph is null. Otherwise it insets
		/// ClipBounds by half of each border width, at least 1 per side, rounding down on left and
		/// top and up on right and bottom. For example, bounds (10,10,100,50) with all borders 5
		/// become (12,12,95,45).
		/// </summary>
		public static Rectangle GetClientRectangle(ReportComponentDesigner designer)
		{
			if (designer == null || designer.ControlGlyph == null)
			{
				return new Rectangle();
			}

			Rectangle rectangle = designer.ControlGlyph.ClipBounds;

			int widthLeft = System.Math.Max(1, designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Left) / 2);
			int widthTop = System.Math.Max(1, designer.BorderStyles.GetWidth(ReportComponentDesigner.Border.Top) / 2);
			int widthRight = GetAdjustedWidth(designer, ReportComponentDesigner.Border.Right);
			int widthBottom = GetAdjustedWidth(designer, ReportComponentDesigner.Border.Bottom);
			
			rectangle.X += widthLeft;
			rectangle.Width -= widthLeft + widthRight;
			rectangle.Y += widthTop;
			rectangle.Height -= widthTop + widthBottom;

			return rectangle;
		}

		/// <summary>
		/// Half the width rounded up, minimum 1: width 5 gives 2+1=3, width 4 gives 2, width 0
		/// gives 1.
		/// </summary>
		private static int GetAdjustedWidth(ReportComponentDesigner designer, ReportComponentDesigner.Border border)
		{
			int width = designer.BorderStyles.GetWidth(border);

			// Round up.
			return System.Math.Max(1, width / 2 + width % 2);
		}

		/// <summary>
		/// Null counts as empty, and so does any expression equal by ExpressionInfo's == operator
		/// to one built from "" or from EmptyExpression.
		/// </summary>
		public static bool IsEmptyExpression(ExpressionInfo expression)
		{
			return expression == null
						 || expression == ExpressionInfo.FromString("")
						 || expression == ExpressionInfo.FromString(EmptyExpression);
		}

		/// <summary>
		/// Does nothing when ownerComponent or expression is null, when a PageHeaderFooter hosts
		/// the owner, or when the owner is not a ReportItem. Otherwise a case-sensitive match on
		/// Globals!PageNumber or Globals!TotalPages adds one Warning built from propertyName, the
		/// item's type name and its Name, so entries must then be non-null.
		/// </summary>
		public static void CheckIfExpressionIsBad(ExpressionInfo expression, List<ValidationEntry> entries,
		  ValidationContext validationContext, string propertyName, IReportComponent ownerComponent)
		{
			if (ownerComponent != null)
			{
				if (expression != null)
				{
					if (!IsHostInType(ownerComponent, typeof(PageHeaderFooter)))
					{
						if (expression.Expression.Contains("Globals!PageNumber") || expression.Expression.Contains("Globals!TotalPages"))
						{
							var reportItem = ownerComponent as ReportItem;
							if (reportItem != null)
							{
								string message = string.Format(Resources.Dashboard.Resources.InvalidUsingPageNumberReference, propertyName, reportItem.GetType().Name, reportItem.Name);
								entries.Add(new ValidationEntry(Severity.Warning, message, new System.InvalidOperationException(message), ownerComponent));
							}
						}
					}
				} //expression != null
			} //ownerComponent != null
		}

		/// <summary>
		/// Matches the exact runtime type only, so subclasses do not count. It tests parent itself
		/// first, then recurses up Parent; a null type throws even when parent is null.
		/// </summary>
		internal static bool IsHostInType(IReportComponent parent, System.Type type)
		{
			if (type == null)
			{
				throw new System.ArgumentNullException("type");
			}

			if (parent == null)
			{
				return false;
			}
			
			if (parent.GetType() == type)
			{
				return true;
			}
			
			IReportComponent originalParent = parent.Parent;
			return originalParent != null && IsHostInType(originalParent, type);
		}

		/// <summary>
		/// Returns the nearest ancestor that is a ReportItem (subclasses match), or null when the
		/// chain ends. Definition itself is never returned and must not be null.
		/// </summary>
		public static IReportComponent GetBaseParent(ReportItem definition)
		{
			IReportComponent origin = definition.Parent;
			while (origin != null && (!(origin is ReportItem)))
			{
				origin = origin.Parent;
			}
			return origin;
		}
	}
}
