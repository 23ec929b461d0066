using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    /// <summary>
    /// Runs a JSON path on an element: <see cref="JsonPathParser"/> splits the path, each segment
    /// becomes a <see cref="JsonFilter"/> ("[n]", "[*]", "[n,m]" or a property name), and the
    /// filters are applied in order, starting from the element itself.
    /// </summary>
    internal static class JsonElementExtensions
    {
        public static IEnumerable<JsonElement> SelectJsonElements(this JsonElement root, string path, bool errorWhenNoMatch)
        {
            IEnumerable<JsonElement> current = new[] { root };
            foreach (var segment in JsonPathParser.ParseJsonPath(path ?? string.Empty, true))
                current = CreateFilter(segment).ExecuteFilter(root, current, errorWhenNoMatch);
            return current;
        }

        private static JsonFilter CreateFilter(string segment)
        {
            if (segment.Length < 2 || segment[0] != '[' || segment[segment.Length - 1] != ']')
                return new JsonPropertyFilter(segment.Trim());
            var inner = segment.Substring(1, segment.Length - 2).Trim();
            if (inner == "*")
                return new IndexFilter();
            var indexes = inner.Split(',').Select(ParseIndex).ToList();
            return indexes.Count == 1 ? new IndexFilter { Index = indexes[0] } : (JsonFilter)new IndexListFilter(indexes);
        }

        private static int ParseIndex(string text)
        {
            if (!int.TryParse(text.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out var index))
                throw new JsonException("Array index expected, found '" + text.Trim() + "'.");
            return index;
        }
    }
}
