/*
 * Naming helpers for chart designers: format templates for group names, generators for the next
 * numbered name after a prefix, a filter that reduces a name to letters and digits, and a factory
 * for a default black pointer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal static class DvUtils
    {
        public const string GroupNameTemplate = "{0}_{1}_Group{2}";
        public const string CategoryNameTemplate = "{0}_CategoryGroup{1}";
        public const string SeriesNameTemplate = "{0}_SeriesGroup{1}";

        public static string GetNextItemName(string prefix, IEnumerable<ExpressionInfo> expressions)
        {
            // A matching entry contributes the number after the prefix and any other entry
            // contributes 0; the result is the maximum plus one. With prefix Group and entries
            // Group1, Group4 and Other, the result is Group5; an empty sequence gives Group0.
            var nums = expressions.Select(info => Regex.IsMatch(info.Expression, prefix + @"\d")
                ? int.Parse(info.Expression.Substring(prefix.Length))
                : 0).ToList();

            var maxNum = nums.Any() ? nums.Max() + 1 : 0;

            return prefix + maxNum;
        }

        public static string GetNextTextItemName(string prefix, IEnumerable<string> keys)
        {
            // Uses the same numbering as GetNextItemName, applied to plain strings.
            var nums = keys.Select(info => Regex.IsMatch(info, prefix + @"\d")
                ? int.Parse(info.Substring(prefix.Length))
                : 0).ToList();

            var maxNum = nums.Any() ? nums.Max() + 1 : 0;

            return prefix + maxNum;
        }

        public static string GetValidName(string name)
        {
            // For example, My Chart-1 becomes MyChart1.
            return new string(name.Where(char.IsLetterOrDigit).ToArray());
        }

        public static Pointer CreateDefaultPointer(string end = "")
        {
            // End defaults to an empty expression when no argument is given.
            return new Pointer
            {
                Style =
                {
                    BackgroundColor = ExpressionInfo.FromString("Black")
                },
                End = ExpressionInfo.FromString(end)
            };
        }
    }
}
