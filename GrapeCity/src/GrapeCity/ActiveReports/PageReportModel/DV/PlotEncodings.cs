/*
 * Holds a plot's encoding slots (values, category, details, color, shape, size and texts) and
 * flattens them into one array of field items. GetFieldItems walks the slots in a fixed order and
 * adds the sort expressions of details and category alongside their own items. It then drops every
 * item whose expression is the empty string.
 */
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    public class PlotEncodings
    {
        public FieldItem[] GetFieldItems()
        {
            var res = new List<FieldItem>();
            if (Values != null)
                res.AddRange(Values.SelectMany(v => v.GetFieldItems()));
            if (Details != null)
            {
                res.AddRange(Details.SelectMany(v => v.GetFieldItems()));
                // Each detail also adds its sort expression as an item with no caption.
                res.AddRange(Details.Select(v => new FieldItem(v?.SortingField)));
            }
            if (Category != null)
            {
                res.AddRange(Category.GetFieldItems());
                // Unlike the detail sort expressions, the category sort expression is captioned
                // with its escaped display name.
                res.Add(new FieldItem(Category.SortingField, GetInternalName(Category.SortingField)));
            }
            if (Color != null)
                res.AddRange(Color.GetFieldItems());
            if (Shape != null)
                res.AddRange(Shape.GetFieldItems());
            if (Size != null)
                res.AddRange(Size.GetFieldItems());
            if (Texts != null)
                res.AddRange(Texts.SelectMany(v => v.GetFieldItems()));
            // Duplicates are kept; only items whose expression is the empty string are removed.
            return res.Where(x => !x.Value.IsEmptyString).ToArray();
        }


        private static string GetInternalName(ExpressionInfo exp)
        {
            // Each comma, '>' or colon in the display name gets a backslash in front, so "Sales,
            // Net" becomes "Sales\, Net".
            return Regex.Replace(exp.GetDisplayName(), @"[,>:]", m =>
            {
                return "\\" + m.Value;
            });
        }

        public Collection<ValueAggregateEncoding> Values { get; set; } = new Collection<ValueAggregateEncoding>();

        public ValueAggregateEncoding.CategoryEncoding Category { get; set; } = new ValueAggregateEncoding.CategoryEncoding();

        public Collection<ValueAggregateEncoding.DetailEncoding> Details { get; set; } = new Collection<ValueAggregateEncoding.DetailEncoding>();

        /// <summary>
        /// Color and Shape start with the List aggregate, while Size keeps the encoding's own
        /// default.
        /// </summary>
        public ValueAggregateEncoding.AggregateEncoding Color { get; set; } = new ValueAggregateEncoding.AggregateEncoding() { Aggregate = AggregateType.List };

        public ValueAggregateEncoding.AggregateEncoding Shape { get; set; } = new ValueAggregateEncoding.AggregateEncoding() { Aggregate = AggregateType.List };

        public Collection<ValueAggregateEncoding.TextAggregateEncoding> Texts { get; set; } = new Collection<ValueAggregateEncoding.TextAggregateEncoding>();

        public ValueAggregateEncoding.AggregateEncoding Size { get; set; } = new ValueAggregateEncoding.AggregateEncoding();
    }
}
