/*
 * Yields every value that GetFinder reports for the current elements whose full path equals
 * PropertyName, in finder order; when nothing matches, nothing is yielded.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    internal class JsonPropertyFilter : JsonFilter
    {
        internal string PropertyName;

        public JsonPropertyFilter(string name)
        {
            PropertyName = name;
        }

        public override IEnumerable<JsonElement> ExecuteFilter(JsonElement root, IEnumerable<JsonElement> current, bool errorWhenNoMatch)
        {
            foreach (var item in current)
            {
                var finder = GetFinder(item);
                foreach (var (fullPath, value) in finder)
                {
                    // The comparison is ordinal and case-sensitive, so 'Name' does not match
                    // 'name'.
                    if (fullPath == PropertyName)
                    {
                        yield return value;
                    }
                }
            }
        }
    }
}
