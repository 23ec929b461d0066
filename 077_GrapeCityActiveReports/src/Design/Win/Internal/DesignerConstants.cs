/*
 * Holds menu-command labels, command IDs, property descriptions and small helpers for the bullet
 * chart and sparkline designers. The geometry helper turns a designer glyph's clip bounds into the
 * area inside its borders. The expression helpers test for empty values and report page-number
 * references. The parent helpers walk a component's Parent chain upward.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using DashboardResources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal static class DesignerConstants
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

		public const string VSStandardMenuGroupGuidString = "5efc7975-14bc-11cf-9b2b-00aa00573819";

		public const string ReportsUICommandsGroupGuidString = "25E51843-4FFF-4D70-817C-ADE01A6864A0";

		public const int cmdidCut = 16;

		public const int cmdidDelete = 17;

		public const int cmdidPaste = 26;

		public const string BulletUIContextGuidString = "ea2237e6-fad2-4c38-9786-96f743cf34aa";

		public const int cmdidEditRange = 353;

		public const int cmdidOrientation = 10;

		public const int cmdidHorzOrientation = 354;

		public const int cmdidVertOrientation = 355;

		public const string SparklineUIContextGuidString = "ea2237e6-fad2-4c38-9786-96f743cf34ab";

		public const int cmdidEditGroup = 356;

		public const int cmdidEditFilters = 61463;

		public const int cmdidSparklineType = 10;

		public const int cmdidSparklineLineType = 357;

		public const int cmdidSparklineAreaType = 358;

		public const int cmdidSparklineStackedBarType = 359;

		public const int cmdidSparklineColumnsType = 360;

		public const int cmdidSparklinewhiskersType = 361;

		/// <summary>
		/// A literal expression made of two double-quote characters, which is an empty string as
		/// written in an expression.
		/// </summary>
		public const string EmptyExpression = "\"\"";

		/// <summary>
		/// Joins the two names with a dot, so ("Value", "Format") gives "Value.Format".
		/// </summary>
		public static string CombinePropertyName(string propertyName, string propertyToCombine)
		{
			return propertyName + "." + propertyToCombine;
		}

		/// <summary>
		/// Returns an empty rectangle when there is no designer or glyph. Otherwise it shrinks the
		/// clip bounds by about half of each border's width. Left and top round half down, right
		/// and bottom round half up through GetAdjustedWidth, and each side moves by at least 1
		/// pixel. For a 5-pixel border on all sides, X grows by 2 and Width shrinks by 2 + 3 = 5.
		/// With no border, each side still moves by 1.
		/// </summary>
		public static Rectangle GetClientRectangle(ReportComponentDesigner reportItemDesigner)
		{
			if (reportItemDesigner == null || reportItemDesigner.ControlGlyph == null)
			{
				return default(Rectangle);
			}
			Rectangle clipBounds = reportItemDesigner.ControlGlyph.ClipBounds;
			int num = Math.Max(1, reportItemDesigner.BorderStyles.GetWidth(ReportComponentDesigner.Border.Left) / 2);
			int num2 = Math.Max(1, reportItemDesigner.BorderStyles.GetWidth(ReportComponentDesigner.Border.Top) / 2);
			int adjustedWidth = GetAdjustedWidth(reportItemDesigner, ReportComponentDesigner.Border.Right);
			int adjustedWidth2 = GetAdjustedWidth(reportItemDesigner, ReportComponentDesigner.Border.Bottom);
			clipBounds.X += num;
			clipBounds.Width -= num + adjustedWidth;
			clipBounds.Y += num2;
			clipBounds.Height -= num2 + adjustedWidth2;
			return clipBounds;
		}

		/// <summary>
		/// Returns half the width rounded up, with a minimum of 1: width 5 gives 2 + 1 = 3, and
		/// width 0 gives 1.
		/// </summary>
		private static int GetAdjustedWidth(ReportComponentDesigner reportItemDesigner, ReportComponentDesigner.Border border)
		{
			int width = reportItemDesigner.BorderStyles.GetWidth(border);
			return Math.Max(1, width / 2 + width % 2);
		}

		/// <summary>
		/// Null, or an expression equal to one parsed from "", counts as empty. Anything else is
		/// empty only if == matches the expression parsed from EmptyExpression.
		/// </summary>
		public static bool IsEmptyExpression(ExpressionInfo expressionInfo)
		{
			ExpressionInfo expressionInfo2 = ExpressionInfo.FromString(EmptyExpression);
			ExpressionInfo compareTo;
			if (expressionInfo != null && expressionInfo != ExpressionInfo.FromString(""))
			{
				compareTo = expressionInfo2;
				return expressionInfo == compareTo;
			}
			return true;
		}

		/// <summary>
		/// Adds an Error entry when the expression text mentions Globals!PageNumber or
		/// Globals!TotalPages on a ReportItem that is not inside a PageHeaderFooter. Other
		/// components, null inputs and header/footer content add nothing. The message is formatted
		/// with the property name, the item's runtime type name and its Name.
		/// </summary>
		public static void CheckIfExpressionIsBad(ExpressionInfo valueExpressionInfo, List<ValidationEntry> entryList, ValidationContext context, string propertyName, IReportComponent component)
		{
			if (component == null || valueExpressionInfo == null || IsHostInType(component, typeof(PageHeaderFooter)))
			{
				return;
			}
			bool flag = valueExpressionInfo.Expression.Contains("Globals!PageNumber");
			// This is evaluated only when PageNumber is absent, and either match leads to the same
			// error.
			bool flag2 = !flag && valueExpressionInfo.Expression.Contains("Globals!TotalPages");
			if ((flag || flag2) && component is ReportItem reportItem)
			{
				string message = string.Format(DashboardResources.InvalidUsingPageNumberReference, propertyName, reportItem.GetType().Name, reportItem.Name);
				entryList.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), component));
			}
		}

		/// <summary>
		/// Matches the exact runtime type only, so a subclass of type does not count. It checks the
		/// component itself, then each parent recursively until the chain ends.
		/// </summary>
		internal static bool IsHostInType(IReportComponent component, Type type)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			if (component == null)
			{
				return false;
			}
			if (component.GetType() == type)
			{
				return true;
			}
			IReportComponent parent = component.Parent;
			if (parent != null)
			{
				return IsHostInType(parent, type);
			}
			return false;
		}

		/// <summary>
		/// Climbs from the item's parent and stops at the first ancestor that is itself a
		/// ReportItem. Returns null when none is found before the chain ends.
		/// </summary>
		public static IReportComponent GetBaseParent(ReportItem component)
		{
			IReportComponent parent;
			for (parent = component.Parent; parent != null && !(parent is ReportItem); parent = parent.Parent)
			{
			}
			return parent;
		}
	}
}
