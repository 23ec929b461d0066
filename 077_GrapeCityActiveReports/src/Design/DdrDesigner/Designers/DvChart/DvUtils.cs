/*
 * Provides naming helpers and default objects for the chart designers. The templates are format
 * strings with numbered placeholders. The next-name helpers pick a suffix one greater than the
 * largest number found after the prefix.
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

		/// <summary>
		/// Names that do not match count as 0. For example, with prefix "Value" and the items
		/// Value0, Value3 and Other, the indexes are 0, 3 and 0, giving "Value4". An empty
		/// collection gives "Value0", but a collection containing only non-matching names gives
		/// "Value1".
		/// </summary>
		public static string GetNextItemName(string prefix, IEnumerable<ExpressionInfo> collection)
		{
			var indexes = collection.Select(c => Regex.IsMatch(c.Expression, prefix + @"\d") ? int.Parse(c.Expression.Substring(prefix.Length)) : 0).ToList();

			var index = indexes.Any() ? indexes.Max() + 1 : 0;
			return prefix + index;
		}

		/// <summary>
		/// Same as GetNextItemName, but for plain strings.
		/// </summary>
		public static string GetNextTextItemName(string prefix, IEnumerable<string> collection)
		{
			var indexes = collection.Select(c => Regex.IsMatch(c, prefix + @"\d") ? int.Parse(c.Substring(prefix.Length)) : 0).ToList();

			var index = indexes.Any() ? indexes.Max() + 1 : 0;
			return prefix + index;
		}

		/// <summary>
		/// Keeps only letters and digits, so "My Chart-1" becomes "MyChart1".
		/// </summary>
		public static string GetValidName(string name)
		{
			return new string(name.Where(char.IsLetterOrDigit).ToArray());
		}

		/// <summary>
		/// Creates a pointer with a black background whose End is the given size expression, which
		/// defaults to an empty string.
		/// </summary>
		public static Pointer CreateDefaultPointer(string size = "")
		{
			return new Pointer() { Style = { BackgroundColor = ExpressionInfo.FromString("Black")} , End = ExpressionInfo.FromString(size) };
		}
	}
}
