/*
 * Flattens a nested DataMember tree into one level of rows. Collections nested in collections are
 * spliced together, and fields of nested objects are lifted into their parent. An object holding a
 * collection becomes a collection of objects, one per row, each carrying the parent's fields. All
 * results are built lazily as they are enumerated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Export.Text.Page;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Core.Export.Text.Page.Renderers
{
    internal class DataMemberUngrouper
    {
        public static IEnumerable<DataMember> Ungroup(DataMember data)
        {
            if (data.Type == DataType.Collection)
            {
                // Each child is ungrouped first, and any collection it produces has its rows
                // spliced in here instead of being nested.
                foreach (var item in data.Children.SelectMany(Ungroup))
                {
                    if (item.Type == DataType.Collection)
                    {
                        foreach (var child in item.Children)
                        {
                            yield return child;
                        }
                    }
                    else
                    {
                        yield return item;
                    }
                }
            }
            else if (data.Type == DataType.Object)
            {
                // Sub-objects are ungrouped recursively: objects among the results give their
                // fields to this level, and the first collection among them becomes colData. Only
                // the first direct Collection child is used as col.
                var sup = data.Children.Where(e => e.Type == DataType.Object).SelectMany(Ungroup).ToArray();
                var fields = data.Children.Where(e => e.Type == DataType.Field).Concat(
                    sup.Where(e => e.Type == DataType.Object).SelectMany(e => e.Children)).ToArray();
                var colData = sup.FirstOrDefault(e => e.Type == DataType.Collection);
                var col = data.Children.FirstOrDefault(e => e.Type == DataType.Collection);
                if (col == null || col.Children.Any() == false)
                {
                    if (colData != null)
                    {
                       yield return DataMember.Collection(null, sup.Where(e => e.Type == DataType.Collection).SelectMany(e => e.Children.Select(c => DataMember.Object(fields.Concat(c.Children)))));
                    }
                    else
                    {
                        yield return DataMember.Object(fields);
                    }
                }
                else
                {
                    // Rows are paired by position, repeating colData rows: with 2 colData rows and
                    // 5 col rows, col row i takes colData row i % 2, that is 0, 1, 0, 1, 0.
                    if(colData != null && colData.Children.Any())
                    {
                        var arr = colData.Children.ToArray();
                        yield return DataMember.Collection(null, Ungroup(col)
                            .Select((e, i) => DataMember.Object(arr[i % arr.Length].Children.Concat(fields.Concat(e.Children)))));
                    }
                    else
                    {
                        // E.g. an object with field Name and collection Orders of two objects with
                        // Id yields a collection of two objects, each holding Name then Id.
                        yield return DataMember.Collection(null, Ungroup(col).Select(e => DataMember.Object(fields.Concat(e.Children))));
                    }
                }
            }
            else if (data.Type == DataType.Field)
            {
                yield return data;
            }
        }

    }
}
