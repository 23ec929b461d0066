/*
 * Provides two static helpers for the page report model. One flattens a report into a lazy
 * sequence of all its report items, and the other checks constant property values against ranges,
 * enum names and formats. AllReportItems starts from the page header, body and page footer. The
 * private helpers then recurse through containers, component containers, fixed pages and custom
 * item groupings, calling back into SelfAndDescendants for every item they reach. Most validators
 * that take an expression return quietly for a null or non-constant expression or a null result.
 * Otherwise they evaluate the constant and pass the parsed value to the typed overload, which
 * throws when the check fails.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
    using Resources = GrapeCity.ActiveReports.Rdl.AssemblyResources.Resources;
    internal static class ReportItemExtensions2
    {
        /// <summary>
        /// Sections take precedence: when at least one section exists, the report-level header,
        /// body and footer are not visited. Within each section the order is header, then body,
        /// then footer, each flattened depth-first.
        /// </summary>
        public static IEnumerable<ReportItem> AllReportItems(this Report report)
        {
            if (report.ReportSections.Count > 0)
            {
                return report.ReportSections.SelectMany(s => GetContainerItems(s.Page.PageHeader).Concat(GetContainerItems(s.Body)).Concat(GetContainerItems(s.Page.PageFooter)));
            }

            return GetContainerItems(report.PageHeader).Concat(GetContainerItems(report.Body)).Concat(GetContainerItems(report.PageFooter));
        }

        /// <summary>
        /// Yields the item itself first and then its descendants in pre-order. A null item gives an
        /// empty sequence rather than throwing.
        /// </summary>
        public static IEnumerable<ReportItem> SelfAndDescendants(this ReportItem item)
        {
            if (item == null)
            {
                return Enumerable.Empty<ReportItem>();
            }

            return new[] { item }.Concat(GetDescendants(item));
        }

        private static IEnumerable<ReportItem> GetDescendants(ReportItem item)
        {
            if (item == null)
            {
                return Enumerable.Empty<ReportItem>();
            }

            // A fixed page is tested before the switch, so its Pages collection is walked and the
            // switch cases are never reached for it.
            if (item is FixedPage fixedPage)
            {
                return fixedPage.Pages.SelectMany(p => GetContainerItems(p), (p, pageItem) => pageItem);
            }

            switch (item)
            {
                // Case order matters: an item that is both an IRdlContainer and a component
                // container is walked only through its ReportItems.
                case IRdlContainer container:
                    return GetContainerItems(container);
                case IReportComponentContainer componentContainer:
                    // Each component is expanded by GetComponentItems, and the results are
                    // concatenated in component order.
                    return componentContainer.Components.SelectMany(GetComponentItems, (component, child) => child);
                default:
                    return Enumerable.Empty<ReportItem>();
            }
        }

        /// <summary>
        /// A component that is itself a report item is returned with its whole subtree. Other
        /// components contribute only the report items found inside them, so they never appear in
        /// the output themselves.
        /// </summary>
        private static IEnumerable<ReportItem> GetComponentItems(IReportComponent component)
        {
            if (component == null)
            {
                return Enumerable.Empty<ReportItem>();
            }

            switch (component)
            {
                case ReportItem reportItem:
                    return SelfAndDescendants(reportItem);
                case IRdlContainer container:
                    return GetContainerItems(container);
                case IReportComponentContainer componentContainer:
                    return componentContainer.Components.SelectMany(GetComponentItems, (child, item) => item);
                default:
                    return Enumerable.Empty<ReportItem>();
            }
        }

        /// <summary>
        /// Returns the direct children with their subtrees, followed by the items held in custom
        /// data groupings. The grouping list is filled at call time, while the children are
        /// enumerated lazily.
        /// </summary>
        private static IEnumerable<ReportItem> GetContainerItems(IRdlContainer container)
        {
            if (container?.ReportItems == null)
            {
                return Enumerable.Empty<ReportItem>();
            }

            var groupingItems = new List<ReportItem>();
            // Row groupings are collected before column groupings. For each grouping, its own
            // items come before those of its nested groupings.
            if (container is CustomReportItem customItem && customItem.CustomData != null)
            {
                foreach (DataGrouping rowGrouping in customItem.CustomData.DataRowGroupings)
                {
                    groupingItems.AddRange(rowGrouping.ReportItems);
                    AddGroupingItems(groupingItems, rowGrouping.DataGroupings);
                }

                foreach (DataGrouping columnGrouping in customItem.CustomData.DataColumnGroupings)
                {
                    groupingItems.AddRange(columnGrouping.ReportItems);
                    AddGroupingItems(groupingItems, columnGrouping.DataGroupings);
                }
            }

            return container.ReportItems.SelectMany(rp => SelfAndDescendants(rp), (rp, descendant) => descendant).Concat(groupingItems.SelectMany(rp => SelfAndDescendants(rp), (rp, descendant) => descendant));
        }

        /// <summary>
        /// Depth-first collection: for a grouping A with a child grouping B, A's items are added,
        /// then B's, and only then those of A's next sibling.
        /// </summary>
        private static void AddGroupingItems(List<ReportItem> items, DataGroupingCollection groupings)
        {
            foreach (var grouping in groupings)
            {
                items.AddRange(grouping.ReportItems);
                AddGroupingItems(items, grouping.DataGroupings);
            }
        }
    }

    internal static class ReportValidator
    {
        /// <summary>
        /// Both bounds are inclusive. With min 0 and max 10, the values 0 and 10 pass and 11
        /// throws. The value is returned so the call can be used inline.
        /// </summary>
        public static int ValidateInteger(int value, int min, int max)
        {
            if (value < min || value > max)
            {
                throw ReportDefinitionException.InvalidIntegerRange(min, max);
            }

            return value;
        }

        public static int ValidateInteger(int value)
        {
            return ValidateInteger(value, 0, int.MaxValue);
        }

        /// <summary>
        /// A null value means the property is unset and is not checked.
        /// </summary>
        public static void ValidateInteger(int? value, int min, int max)
        {
            if (value != null)
            {
                ValidateInteger(value.Value, min, max);
            }
        }

        public static void ValidateInteger(int? value)
        {
            if (value != null)
            {
                ValidateInteger(value, 0, int.MaxValue);
            }
        }

        /// <summary>
        /// Evaluated text that does not parse as an int, such as "1.5", is accepted without error.
        /// Only parsable constants are range-checked.
        /// </summary>
        public static void ValidateInteger(this ExpressionInfo expression, int min, int max)
        {
            if (expression == null || !expression.IsConstant || expression.IsEmptyString)
            {
                return;
            }

            int x;
            var expr = expression.EvalConst(false);
            if (expr == null)
            {
                return;
            }

            if (int.TryParse(expr.ToString(), out x))
            {
                ValidateInteger(x, min, max);
            }
        }

        public static void ValidateDouble(double value, double min, double max)
        {
            // The pair double.Epsilon and double.MaxValue marks a strictly positive requirement. A
            // value below it, such as 0, throws the dedicated positive-non-zero exception instead
            // of the general range one.
            if (min == double.Epsilon && max == double.MaxValue)
            {
                if (value < min)
                {
                    throw ReportDefinitionException.PostiveNonZeroValueRequired();
                }
            }

            // Any other out-of-range value, including one above max in the strictly positive case,
            // throws the range exception.
            if ((value < min) || (value > max))
            {
                throw ReportDefinitionException.InvalidIntegerRange(min, max);
            }
        }

        /// <summary>
        /// The bounds span every finite double, so only infinite parsed values fail.
        /// </summary>
        internal static void ValidateAnyDouble(this ExpressionInfo expression)
        {
            ValidateDouble(expression, double.MinValue, double.MaxValue);
        }

        public static void ValidateDouble(this ExpressionInfo expression, double min, double max)
        {
            if (expression == null || !expression.IsConstant || expression.IsEmptyString)
            {
                return;
            }

            double x;
            var expr = expression.EvalConst(false);
            if (expr == null)
            {
                return;
            }

            // No format provider is passed, so parsing follows the current culture's number
            // format.
            if (double.TryParse(expr.ToString(), out x))
            {
                ValidateDouble(x, min, max);
            }
        }

        /// <summary>
        /// These are the default length bounds of zero to 160 inches, used by the overloads that
        /// take no explicit min and max.
        /// </summary>
        public static readonly Length lengthMin = Length.Zero;
        public static readonly Length lengthMax = new Length("160in");

        public static void ValidateLength(
            Length value, Length min, Length max, params Length[] extraValues)
        {
            // Extra values are exceptions to the range. A value equal to any of them returns
            // before the validity and range checks.
            var eps = extraValues;
            if (eps != null)
            {
                if (eps.Any(value.Equals))
                {
                    return;
                }
            }

            // An empty length means unset and always passes.
            if (value == Length.Empty)
            {
                return;
            }

            if (value.IsValid == false)
            {
                throw new InvalidLengthException(Resources.bpqy);
            }

            // Lengths are compared in twips, so values and bounds given in different units compare
            // correctly.
            if (value.ToTwips() < min.ToTwips() || value.ToTwips() > max.ToTwips())
            {
                throw ReportDefinitionException.InvalidLengthUnitRange(min, max);
            }
        }

        public static Length ValidateLength(Length value, params Length[] extraValues)
        {
            ValidateLength(value, lengthMin, lengthMax, extraValues);
            return value;
        }

        /// <summary>
        /// When hasNoMaxValue is false, the full 0 to 160in check runs first and the later checks
        /// cannot fail. When it is true, only the validity check and the lower bound apply.
        /// </summary>
        public static void ValidateLength(Length value, bool hasNoMaxValue)
        {
            if (value == Length.Empty)
            {
                return;
            }

            if (!hasNoMaxValue)
            {
                ValidateLength(value, lengthMin, lengthMax);
            }

            if (value.IsValid == false)
            {
                throw new InvalidLengthException(Resources.bpqy);
            }

            if (value.ToTwips() < lengthMin.ToTwips())
            {
                // The reported upper bound is float.MaxValue twips expressed in the minimum's
                // unit, standing for no upper limit.
                throw ReportDefinitionException.InvalidLengthUnitRange(lengthMin, Length.FromTwips(float.MaxValue, lengthMin.OriginalUnit));
            }
        }

        public static void ValidateLength(this ExpressionInfo expression, Length min, Length max)
        {
            if (expression != null)
            {
                if (expression.IsConstant)
                {
                    if (!expression.IsEmptyString)
                    {
                        var expr = expression.EvalConst(false);
                        if (expr == null)
                        {
                            return;
                        }

                        // The text is trimmed and converted with the explicit Length conversion. A
                        // whitespace-only string passes the length test and is converted after
                        // trimming.
                        string x = expr.ToString();

                        if (x.Length > 0)
                        {
                            ValidateLength((Length)x.Trim(), min, max);
                        }
                    }
                }
            }
        }

        public static void ValidateLength(this ExpressionInfo expression)
        {
            ValidateLength(expression, lengthMin, lengthMax);
        }

        public static void ValidateEnum(object value, Type type)
        {
            if (Enum.IsDefined(type, value))
            {
                return;
            }

            // The exception carries the enum's names in Data under "Values", so callers can list
            // the accepted choices.
            throw new InvalidEnumArgumentException(string.Format(Resources.bpqd, value.ToString(), type.Name)) { Data = { { "Values", Enum.GetNames(type) } } };
        }

        public static void ValidateEnum(this ExpressionInfo expression, Type type)
        {
            // The cast selects the three-argument overload with no extra accepted values.
            ValidateEnum(expression, type, (IList<string>)null);
        }

        public static void ValidateEnum(this ExpressionInfo expression, Type type, IList<string> additionalValues)
        {
            if (expression == null || !expression.IsConstant)
            {
                return;
            }

            var expr = expression.EvalConst(false);
            if (expr == null)
            {
                return;
            }

            var temp = expr.ToString();
            // Additional values match case-insensitively under the invariant culture. For example,
            // a list containing "auto" accepts "AUTO". The enum check below compares names
            // case-sensitively.
            if (additionalValues != null && additionalValues.Any(str => string.Compare(str, temp, StringComparison.InvariantCultureIgnoreCase) == 0))
            {
                return;
            }

            // An empty result is accepted without checking the enum.
            if (temp.Length > 0)
            {
                ValidateEnum((object)temp, type);
            }
        }

        public static void ValidateBoolean(this ExpressionInfo expression)
        {
            if (expression == null || !expression.IsConstant)
            {
                return;
            }

            var expr = expression.EvalConst(false);
            if (expr == null)
            {
                return;
            }

            string x = expr.ToString();
            if (string.IsNullOrEmpty(x))
            {
                return;
            }

            // bool.TryParse accepts "true" or "false" in any letter case. Values such as "1" or
            // "yes" throw.
            if (!bool.TryParse(x, out bool _))
            {
                throw new InvalidBooleanExpressionException(
                            string.Format(Resources.bppb, x));
            }
        }

        /// <summary>
        /// With no extra values passed, this checks the default range of 0 to 160 inches and
        /// returns the value for inline use.
        /// </summary>
        public static Length Validate(Length value)
        {
            ValidateLength(value);
            return value;
        }

        /// <summary>
        /// Checks that the value is a defined member of T, so a value cast from an undefined number
        /// throws.
        /// </summary>
        public static T Validate<T>(T value) where T : Enum
        {
            ValidateEnum(value, typeof(T));
            return value;
        }
    }
}
