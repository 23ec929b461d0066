/*
 * For each current element, yields every value that GetFinder reports whose full path equals one
 * of the listed names.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
    internal class JsonNamesFilter : JsonFilter
    {
        private List<string> names;

        public JsonNamesFilter(List<string> names)
        {
            this.names = names;
        }

        public override IEnumerable<JsonElement> ExecuteFilter(JsonElement root, IEnumerable<JsonElement> current, bool errorWhenNoMatch)
        {
            foreach (var item in current)
            {
                var finder = GetFinder(item);
                foreach(var (fullPath, value) in finder)
                {
                    if (fullPath != null)
                    {
                        // A value is yielded once per matching list entry, so a name listed twice
                        // yields that value twice. Output order follows the finder, not the name
                        // list.
                        foreach (var name in this.names)
                        {
                            if (fullPath == name)
                            {
                                yield return value;
                            }
                        }
                    }

                }
            }
        }
    }
}
