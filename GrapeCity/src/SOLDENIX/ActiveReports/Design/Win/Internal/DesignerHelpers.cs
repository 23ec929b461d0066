/*
 * Holds the menu texts, property descriptions, command-group GUID strings and command ids for the
 * bullet chart and sparkline designers, along with a few helpers used by the designers.
 * GetClientRectangle takes a component glyph's clip bounds and insets them by half of each border
 * width, using GetAdjustedWidth for the right and bottom sides. The expression helpers test
 * whether an expression is empty and flag page-number references made outside a page header or
 * footer. IsHostInType and GetBaseParent both climb the Parent chain of report components.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.Resources.Dashboard;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using Resources = GrapeCity.ActiveReports.Design.Resources.Dashboard.Resources;
    static class DesignerHelpers
    {
        #region General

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

        public const string ReportsUICommandsGroupGuidString = "15A1F97F-378D-43FA-BF6C-171F3B473B29";

        public const int cmdidCut = 0x10;

        public const int cmdidDelete = 0x11;

        public const int cmdidPaste = 0x1A;

        #endregion

        #region Bullet guid and commands id

        public const string BulletUIContextGuidString = "ea2237e6-fad2-4c38-9786-96f743cf34aa";

        public const int cmdidEditRange = 0x0161;

        public const int cmdidOrientation = 0x000a;

        public const int cmdidHorzOrientation = 0x0162;

        public const int cmdidVertOrientation = 0x0163;

        #endregion
        #region Sparkline guid and commands id

        public const string SparklineUIContextGuidString = "ea2237e6-fad2-4c38-9786-96f743cf34ab";

        public const int cmdidEditGroup = 0x0164;

        public const int cmdidEditFilters = 0xEFF7;

        /// <summary>
        /// Has the same value, 0x000a, as cmdidOrientation.
        /// </summary>
        public const int cmdidSparklineType = 0x000a;

        public const int cmdidSparklineLineType = 0x0165;

        public const int cmdidSparklineAreaType = 0x0166;

        public const int cmdidSparklineStackedBarType = 0x0167;

        public const int cmdidSparklineColumnsType = 0x0168;

        public const int cmdidSparklinewhiskersType = 0x0169;
        #endregion

        /// <summary>
        /// Concatenates two strings into single dot-divided string.
        /// </summary>
        /// <param name="a">First part of string.</param>
        /// <param name="b">Second part of string.</param>
        /// <returns>Concatenated string.</returns>
        public static string CombinePropertyName(string a, string b)
        {
            // Neither part is checked; ("Ranges", "Value") gives "Ranges.Value", and because C#
            // concatenation treats null as empty, ("Ranges", null) gives "Ranges.".
            return a + "." + b;
        }

        public static Rectangle GetClientRectangle(ReportComponentDesigner reportComponentDesigner)
        {
            // A missing designer or glyph yields an empty Rectangle at the origin rather than an
            // exception.
            if (reportComponentDesigner == null || reportComponentDesigner.ControlGlyph == null)
                return new Rectangle();

            var retVal = reportComponentDesigner.ControlGlyph.ClipBounds;

            // Left and top use the truncated half of the border width, while right and bottom
            // round up through GetAdjustedWidth. With a 3-pixel border on every side, the insets
            // are 1 on the left and top and 2 on the right and bottom, so width and height each
            // shrink by 3. Math.Max keeps every inset at least 1, so even a zero-width border
            // trims one pixel per side.
            int leftBorderMetrics = Math.Max(1, reportComponentDesigner.BorderStyles.GetWidth(ReportComponentDesigner.Border.Left) / 2);
            int topBorderMetrics = Math.Max(1, reportComponentDesigner.BorderStyles.GetWidth(ReportComponentDesigner.Border.Top) / 2);
            int rightBorderMetrics = GetAdjustedWidth(reportComponentDesigner, ReportComponentDesigner.Border.Right);
            int bottomBorderMetrics = GetAdjustedWidth(reportComponentDesigner, ReportComponentDesigner.Border.Bottom);

            retVal.X += leftBorderMetrics;
            // Width and height lose both of their opposite insets, because X and Y have already
            // moved by only the left or top inset.
            retVal.Width -= leftBorderMetrics + rightBorderMetrics;
            retVal.Y += topBorderMetrics;
            retVal.Height -= topBorderMetrics + bottomBorderMetrics;

            return retVal;
        }

        private static int GetAdjustedWidth(ReportComponentDesigner reportComponentDesigner, ReportComponentDesigner.Border border)
        {
            int width = reportComponentDesigner.BorderStyles.GetWidth(border);
            // Half the width rounded up: a width of 5 gives 2 + 1 = 3, and a width of 0 is raised
            // to 1.
            return Math.Max(1, width / 2 + width % 2);
        }

        public static bool IsEmptyExpression(ExpressionInfo expression)
        {
            // Null, an empty expression and the literal "\"\"" all count as empty; each comparison
            // goes through ExpressionInfo's == operator.
            return expression == null ||
                   expression == ExpressionInfo.FromString(string.Empty) ||
                   expression == ExpressionInfo.FromString(EmptyExpression);
        }

        /// <summary>
        /// The expression text is two double quotes, which is an empty string literal.
        /// </summary>
        public const string EmptyExpression = "\"\"";

        /// <summary>
        /// Adds an Error entry when the expression mentions Globals!PageNumber or
        /// Globals!TotalPages and the component has no PageHeaderFooter among itself and its
        /// ancestors. It does nothing when the component or the expression is null. The match is a
        /// case-sensitive substring test.
        /// </summary>
        public static void CheckIfExpressionIsBad(ExpressionInfo expression, List<ValidationEntry> result, ValidationContext vc, string paramName, IReportComponent reportComponentToBeValidate)
        {
            if (reportComponentToBeValidate == null)
                return;

            if (expression == null)
                return;

            if (!IsHostInType(reportComponentToBeValidate, typeof(PageHeaderFooter)))
            {
                if (expression.Expression.Contains("Globals!PageNumber") || expression.Expression.Contains("Globals!TotalPages"))
                {
                    var report = reportComponentToBeValidate as ReportItem;
                    // Only ReportItem components get an entry; other components holding the same
                    // reference add nothing to result.
                    if (report != null)
                    {
                        // The message is filled with the parameter name, the item's runtime type
                        // name and the item's name.
                        var message = string.Format(Resources.InvalidUsingPageNumberReference, paramName, report.GetType().Name, report.Name);
                        result.Add(new ValidationEntry(Severity.Error, message, new InvalidOperationException(message), reportComponentToBeValidate));
                    }
                }
            }
        }

        /// <summary>
        /// Matches on the exact runtime type, so a subclass of type does not count. The method
        /// recurses through Parent until a match is found or a null parent is reached. A null type
        /// throws even when obj is null, because type is checked first.
        /// </summary>
        internal static bool IsHostInType(IReportComponent obj, Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));
            if (obj == null)
                return false;
            if (obj.GetType() == type)
                return true;
            var parent = obj.Parent;
            return parent != null && IsHostInType(parent, type);
        }

        /// <summary>
        /// Skips any ancestors that are not ReportItems and returns the nearest one that is, or
        /// null if the chain ends first.
        /// </summary>
        public static IReportComponent GetBaseParent(ReportItem reportItem)
        {
            var parent = reportItem.Parent;
            while (parent != null && !(parent is ReportItem))
            {
                parent = parent.Parent;
            }
            return parent;
        }
    }
}
