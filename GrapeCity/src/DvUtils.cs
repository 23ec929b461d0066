/*
 * Produces the next numbered name for a prefix by scanning the existing names and adding one to
 * the highest number found.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GrapeCity.Enterprise.Data.Expressions;

namespace
    GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal class DvUtils
    {
        public static string GetNextItemName(string prefix, IEnumerable<ExpressionInfo> items)
        {
            // Only values that are exactly the prefix followed by digits count; all others count
            // as 0. With prefix "Label", the names "Label2" and "Title" give "Label3", and an
            // empty list gives "Label0".
            var numbers = items.Select(value => Regex.IsMatch(value.Expression, "^" + Regex.Escape(prefix) + @"\d+$") ? int.Parse(value.Expression.Substring(prefix.Length)) : 0).ToList();
            var i = numbers.Any() ? numbers.Max() + 1 : 0;
            return prefix + i;
        }

        public static string GetNextTextItemName(string prefix, IEnumerable<string> items)
        {
            // Same rule applied to plain strings instead of expressions.
            var numbers = items.Select(value => Regex.IsMatch(value, "^" + Regex.Escape(prefix) + @"\d+$") ? int.Parse(value.Substring(prefix.Length)) : 0).ToList();
            var i = numbers.Any() ? numbers.Max() + 1 : 0;
            return prefix + i;
        }
    }
}
