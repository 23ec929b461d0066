/*
 * Extension helpers for the text exporters: an emptiness test for item collections that also
 * accepts null, a lazy enumerator that puts a separator between items, and a chainable switch of
 * an XmlTextWriter between tab-indented and unformatted output.
 */
using System.Collections.Generic;
using System.Xml;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
    internal static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(
            this IItemCollection<T> collection)
        {
            return collection == null || collection.Count == 0;
        }

        /// <summary>
        /// Lazily yields the glue between consecutive items, never before the first or after the
        /// last: a, b, c with glue ',' gives a , b , c, and an empty input gives nothing.
        /// </summary>
        public static IEnumerable<TItem> GlueBy<TItem>(this IEnumerable<TItem> items, TItem glue)
        {
            bool first = true;
            foreach (var item in items)
            {
                if (!first)
                {
                    yield return glue;
                }

                first = false;
                yield return item;
            }
        }

        /// <summary>
        /// Returns the same writer so calls can be chained; true indents one tab per nesting level.
        /// </summary>
        public static XmlTextWriter SetFormatting(this XmlTextWriter xmlTextWriter, bool format)
        {
            if (format)
            {
                xmlTextWriter.IndentChar = '\t';
                xmlTextWriter.Indentation = 1;
                xmlTextWriter.Formatting = Formatting.Indented;
            }
            else
            {
                xmlTextWriter.IndentChar = ' ';
                xmlTextWriter.Indentation = 2;
                xmlTextWriter.Formatting = Formatting.None;
            }

            return xmlTextWriter;
        }
    }
}
