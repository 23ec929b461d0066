/*
 * Builds the display text the chart designer shows for aggregates and field lists. An aggregate
 * other than None wraps a name as "{aggregate}(name)". Field collections and dictionaries join
 * each item's display name with a comma and space, and show "Empty" when they have no items.
 */
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.ActiveReports.Rendering.Components.DV;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
    internal static class DisplayNameExtensions
    {
        internal static string Format(this AggregateType aggregate, string name)
        {
            return aggregate == AggregateType.None ? name : $"{aggregate}({name})";
        }

        internal static string DisplayName(this Dictionary<string, FieldItem> dictionary)
        {
            // Aggregate without a seed throws on an empty sequence, so the Count check must come
            // first. For example, fields A and B give "A, B".
            return dictionary.Count == 0 ? "Empty" : dictionary.Select(x => (x.Value.Value).GetDisplayName()).Aggregate((x, y) => x + _delimiter + y);
        }

        internal static string DisplayName(this KeyValuePair<string, string> pair)
        {
            return pair.Key + "." + pair.Value;
        }

        internal static string DisplayName(this Collection<FieldItem> collection)
        {
            return collection.Count == 0 ? "Empty" : collection.Select(x => (x.Value).GetDisplayName()).Aggregate((x, y) => x + _delimiter + y);
        }

        private static string _delimiter = ", ";
    }
}
