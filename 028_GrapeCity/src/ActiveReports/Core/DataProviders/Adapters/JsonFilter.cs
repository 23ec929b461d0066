using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    /// <summary>
    /// One step of a JSON path: takes the elements matched so far and yields the elements this
    /// step selects from them. Written from the filters that derive from it.
    /// </summary>
    internal abstract class JsonFilter
    {
        public abstract IEnumerable<JsonElement> ExecuteFilter(JsonElement root, IEnumerable<JsonElement> current, bool errorWhenNoMatch);

        /// <summary>
        /// Yields each property of an object as its name and value; other elements have none.
        /// </summary>
        protected static IEnumerable<(string fullPath, JsonElement value)> GetFinder(JsonElement item)
        {
            if (item.ValueKind != JsonValueKind.Object)
                yield break;
            foreach (var property in item.EnumerateObject())
                yield return (property.Name, property.Value);
        }

        /// <summary>
        /// Gives the item of an array at an index (negative counts from the end), or null when
        /// there is none, unless errorWhenNoMatch asks for an exception.
        /// </summary>
        public static JsonElement? MapEnumerable(JsonElement element, bool errorWhenNoMatch, int index)
        {
            if (element.ValueKind != JsonValueKind.Array)
            {
                if (errorWhenNoMatch)
                    throw new JsonException("Index {0} is not valid on {1}.".FormatWith(CultureInfo.InvariantCulture, index, element.ValueKind));
                return null;
            }
            var length = element.GetArrayLength();
            var position = index < 0 ? length + index : index;
            if (position < 0 || position >= length)
            {
                if (errorWhenNoMatch)
                    throw new JsonException("Index {0} is outside the array.".FormatWith(CultureInfo.InvariantCulture, index));
                return null;
            }
            return element[position];
        }
    }
}
