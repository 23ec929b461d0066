/*
 * Builds a PlotEncodings for a plot, putting a placeholder field into each encoding that its chart
 * type requires and that the plot has left empty, so required slots show up as visible stubs.
 * MakeStabEncodings switches on PlotChartType to choose, for each encoding, whether to stub it,
 * copy it from the plot, or leave it as a new PlotEncodings holds it. The category, detail and
 * aggregate helpers return the plot's own encoding unchanged when it already has items, and
 * otherwise build a one-item stub. Value encodings are always rebuilt from names made of the plot
 * name, "Value" and an index.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using GrapeCity.ActiveReports.PageReportModel.DV;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    /// <summary>
    ///  必須な場所に必須と分かるスタブを設定
    /// </summary>
    internal static class PlotEncodingStub
    {
        /// <summary>
        /// Placeholder names for stubbed encodings; value stubs also get the plot name as a prefix
        /// and an index as a suffix.
        /// </summary>
        private const string DefaultValueName = "Value";
        private const string DefaultCategoryName = "Category";
        private const string DefaultDetailName = "Detail";
        private const string DefaultSizeName = "Size";
        private const string DefaultColorName = "Color";
        private const string DefaultShapeName = "Shape";
        private const string DefaultTextName = "Text";

        /// <summary>
        /// Encodingsを初期化
        /// </summary>
        /// <remarks>not used field: <see cref="PlotEncodings.Tooltip"/>, <see cref="PlotEncodings.X"/>, <see cref="PlotEncodings.Y"/>, <see cref="PlotEncodings.Label"/>, <see cref="PlotEncodings.TimeScale"/>, <see cref="PlotEncodings.Check"/>, <see cref="PlotEncodings.Image"/></remarks>
        public static PlotEncodings MakeStabEncodings(Plot plot)
        {
            // Stacked subtypes stack the placeholder detail; every other subtype clusters
            // it.
            var detailType = plot.PlotChartSubtype == PlotChartSubtype.Stacked
                ? ValueAggregateEncoding.DetailEncoding.GroupType.Stack
                : ValueAggregateEncoding.DetailEncoding.GroupType.Cluster;

            var result = new PlotEncodings();

            // Texts are copied for every chart type; the Custom case then swaps out the whole
            // result, which also carries the plot's Texts.
            result.Texts = plot.Encodings.Texts;

            switch (plot.PlotChartType)
            {
                case PlotChartType.Custom:
                    // Custom hands back the plot's own encodings instance rather than a new
                    // object, so nothing is stubbed.
                    result = plot.Encodings;
                    break;
                case PlotChartType.Column:
                case PlotChartType.Bar:
                case PlotChartType.Area:
                case PlotChartType.PolarColumn:
                case PlotChartType.PolarBar:
                    // One value stub; category, details and color are stubbed only when empty, and
                    // a stubbed color uses the List aggregate.
                    result.Values = MakeSimpleStubValue(plot);
                    result.Category = MakeStubCategory(plot.Encodings.Category);
                    result.Details = MakeStubDetails(plot.Encodings.Details, detailType);
                    result.Color = MakeStubAggregateEncoding(plot.Encodings.Color, DefaultColorName, AggregateType.List);
                    break;
                case PlotChartType.Line:
                case PlotChartType.RadarLine:
                    result.Values = MakeSimpleStubValue(plot);
                    result.Category = MakeStubCategory(plot.Encodings.Category);
                    result.Details = MakeStubDetails(plot.Encodings.Details, detailType);
                    result.Color = MakeStubAggregateEncoding(plot.Encodings.Color, DefaultColorName, AggregateType.List);
                    // Line types also pass the plot's shape and size through unchanged, without
                    // stubbing them.
                    result.Shape = plot.Encodings.Shape;
                    result.Size = plot.Encodings.Size;
                    break;
                case PlotChartType.Pie:
                    result.Values = MakeSimpleStubValue(plot);
                    result.Details = MakeStubDetails(plot.Encodings.Details, detailType);
                    result.Color = MakeStubAggregateEncoding(plot.Encodings.Color, DefaultColorName, AggregateType.List);
                    break;
                case PlotChartType.Pyramid:
                    result.Values = MakeSimpleStubValue(plot);
                    // Pyramid stubs its details with ascending sort and Funnel with descending;
                    // the sort only reaches a newly built stub, because existing details are
                    // returned as they are.
                    result.Details = MakeStubDetails(plot.Encodings.Details, detailType, SortType.Ascending);
                    result.Color = MakeStubAggregateEncoding(plot.Encodings.Color, DefaultColorName, AggregateType.List);
                    break;
                case PlotChartType.Funnel:
                    result.Values = MakeSimpleStubValue(plot);
                    result.Details = MakeStubDetails(plot.Encodings.Details, detailType, SortType.Descending);
                    result.Color = MakeStubAggregateEncoding(plot.Encodings.Color, DefaultColorName, AggregateType.List);
                    break;
                case PlotChartType.Scatter:
                case PlotChartType.RadarScatter:
                    // Two value fields: for a plot named "Plot1" these are Plot1Value0 and
                    // Plot1Value1. Category, details and color are copied, and only shape is
                    // stubbed.
                    result.Values = MakeSimpleStubValue(plot, 2);
                    result.Category = plot.Encodings.Category;
                    result.Details = plot.Encodings.Details;
                    result.Color = plot.Encodings.Color;
                    result.Shape = MakeStubAggregateEncoding(plot.Encodings.Shape, DefaultShapeName, AggregateType.List);
                    break;
                case PlotChartType.Bubble:
                    result.Values = MakeSimpleStubValue(plot, 2);
                    result.Category = plot.Encodings.Category;
                    result.Details = plot.Encodings.Details;
                    result.Color = plot.Encodings.Color;
                    // Size is stubbed with the default aggregate, None, unlike the List aggregate
                    // used for color and shape stubs.
                    result.Size = MakeStubAggregateEncoding(plot.Encodings.Size, DefaultSizeName);
                    break;
                case PlotChartType.Gantt:
                case PlotChartType.RangeArea:
                case PlotChartType.RangeBar:
                case PlotChartType.RangeColumn:
                    // Range types use one ComplexField keyed by role; for plot "Plot1", "lower"
                    // maps to Plot1Value0 and "upper" to Plot1Value1.
                    result.Values = MakeComplexStubValue(plot, new[] { "lower", "upper" });
                    result.Category = MakeStubCategory(plot.Encodings.Category);
                    result.Details = MakeStubDetails(plot.Encodings.Details, detailType);
                    result.Color = MakeStubAggregateEncoding(plot.Encodings.Color, DefaultColorName, AggregateType.List);
                    break;
                case PlotChartType.Candlestick:
                    result.Values = MakeComplexStubValue(plot, new[] { "high", "low", "open", "close" });
                    // Financial types set only values and a category stub named "CategoryDate";
                    // details, color, shape and size stay as a new PlotEncodings holds them.
                    result.Category = MakeStubCategory(plot.Encodings.Category, "CategoryDate");
                    break;
                case PlotChartType.HighLowClose:
                    result.Values = MakeComplexStubValue(plot, new[] { "high", "low", "close" });
                    result.Category = MakeStubCategory(plot.Encodings.Category, "CategoryDate");
                    break;
                case PlotChartType.HighLowOpenClose:
                    result.Values = MakeComplexStubValue(plot, new[] { "high", "low", "open", "close" });
                    result.Category = MakeStubCategory(plot.Encodings.Category, "CategoryDate");
                    break;
                case PlotChartType.RadarArea:
                    result.Values = MakeSimpleStubValue(plot);
                    result.Category = MakeStubCategory(plot.Encodings.Category);
                    result.Details = MakeStubDetails(plot.Encodings.Details, detailType);
                    result.Color = MakeStubAggregateEncoding(plot.Encodings.Color, DefaultColorName, AggregateType.List);
                    break;
                case PlotChartType.RadarBubble:
                    // RadarBubble gets a single value stub, where Bubble gets two.
                    result.Values = MakeSimpleStubValue(plot);
                    result.Category = MakeStubCategory(plot.Encodings.Category);
                    result.Details = plot.Encodings.Details;
                    result.Color = plot.Encodings.Color;
                    result.Size = MakeStubAggregateEncoding(plot.Encodings.Size, DefaultSizeName);
                    break;
                case PlotChartType.Gauge:
                    // Gauge values are always replaced by three range stubs, whatever values the
                    // plot already has.
                    result.Values = MakeGaugeStubValues(plot);
                    result.Color = plot.Encodings.Color;
                    break;
                default:
                    // Any chart type not listed above throws.
                    throw new ArgumentOutOfRangeException();
            }

            return result;
        }

        /// <summary>
        /// Ignores the plot and returns three encodings, each a SimpleField with one item named
        /// Range1, Range2 or Range3.
        /// </summary>
        private static Collection<ValueAggregateEncoding> MakeGaugeStubValues(Plot _)
        {
            var stubNames = new[] { "Range1", "Range2", "Range3" };
            var results = new Collection<ValueAggregateEncoding>();
            foreach (var s in stubNames)
            {
                var items = new Collection<FieldItem> { new FieldItem(s) };
                var ve = new ValueAggregateEncoding { Field = new SimpleField { Items = items } };
                results.Add(ve);
            }

            return results;
        }

        /// <summary>
        /// Puts all count names into the items of a single SimpleField inside one
        /// ValueAggregateEncoding. The plot's current values are never checked, so they are always
        /// replaced.
        /// </summary>
        private static Collection<ValueAggregateEncoding> MakeSimpleStubValue(Plot plot, int count = 1)
        {
            var infos = CreateDefaultValues(plot, count);

            var value = new ValueAggregateEncoding()
            {
                Field = new SimpleField()
                {
                    Items = new Collection<FieldItem>(
                        infos.Select(info =>
                            {
                                return new FieldItem(info);
                            }
                        ).ToList())
                }
            };
            return new Collection<ValueAggregateEncoding>() { value };
        }

        private static ValueAggregateEncoding.CategoryEncoding MakeStubCategory(ValueAggregateEncoding.CategoryEncoding category, string? name = null)
        {
            // A category with at least one field item is kept; only an empty one is replaced by
            // the stub.
            if (category.Field.Items.Count > 0)
            {
                return category;
            }

            // The nested initializers have no "new", so the item is added to the Field and Items
            // collections the new CategoryEncoding already holds; those collections must exist
            // after construction.
            return new ValueAggregateEncoding.CategoryEncoding()
            {
                Field =
                    {
                        Items =
                        {
                            new FieldItem(name ?? DefaultCategoryName)
                        }
                    }
            };
        }

        /// <summary>
        /// Existing non-empty details are returned as they are, so type and sort only affect a
        /// newly created stub.
        /// </summary>
        private static Collection<ValueAggregateEncoding.DetailEncoding> MakeStubDetails(
            Collection<ValueAggregateEncoding.DetailEncoding> details,
            ValueAggregateEncoding.DetailEncoding.GroupType type = ValueAggregateEncoding.DetailEncoding.GroupType.None,
            SortType sort = SortType.None)
        {
            if (details.Count > 0)
            {
                return details;
            }

            // A single placeholder detail. Its item is made with ExpressionInfo.Parse of "Detail",
            // and it carries the given group and sort with no sorting aggregate.
            var detail = new ValueAggregateEncoding.DetailEncoding()
            {
                Field = new SimpleField()
                {
                    Items = new Collection<FieldItem>()
                        { new FieldItem(ExpressionInfo.Parse(DefaultDetailName)) }
                },
                Group = type,
                Sort = sort,
                SortingAggregate = AggregateType.None
            };

            return new Collection<ValueAggregateEncoding.DetailEncoding>() { detail };
        }

        /// <summary>
        /// For n role names, builds n value names and maps each role to one of them inside a single
        /// ComplexField.
        /// </summary>
        private static Collection<ValueAggregateEncoding> MakeComplexStubValue(
            Plot plot,
            string[] names)
        {
            var infos = CreateDefaultValues(plot, names.Length);

            var items = CreateComplexValues(infos, names);

            var value = new ValueAggregateEncoding()
            {
                Field = new ComplexField()
                {
                    Items = items
                }
            };

            return new Collection<ValueAggregateEncoding> { value };
        }

        /// <summary>
        /// Same keep-if-non-empty rule as the category; the aggregate type is applied only to a
        /// newly built stub.
        /// </summary>
        private static ValueAggregateEncoding.AggregateEncoding MakeStubAggregateEncoding(ValueAggregateEncoding.AggregateEncoding encoding, string name, AggregateType type = AggregateType.None)
        {
            if (encoding.Field.Items.Count > 0)
            {
                return encoding;
            }

            // Object initializers without "new" fill the Field and Items that the new
            // AggregateEncoding already holds.
            return new ValueAggregateEncoding.AggregateEncoding()
            {
                Aggregate = type,
                Field =
                {
                    Items =
                    {
                        new FieldItem(name)
                    }
                }
            };
        }

        /// <summary>
        /// Pairs names and items by index, so items needs at least names.Length entries. A repeated
        /// name would make Dictionary.Add throw; the callers pass distinct names.
        /// </summary>
        private static Dictionary<string, FieldItem> CreateComplexValues(List<ExpressionInfo> items, string[] names)
        {
            var values = new Dictionary<string, FieldItem>();
            for (int i = 0; i < names.Length; i++)
            {
                var name = names[i];

                values.Add(name, new FieldItem(items[i]));
            }

            return values;
        }

        /// <summary>
        /// Builds count names from plot name, "Value" and a zero-based index; for count 3 and plot
        /// "Plot1" this gives Plot1Value0, Plot1Value1, Plot1Value2. Each string is added to a
        /// List&lt;ExpressionInfo&gt;, so it is converted from string on the way in.
        /// </summary>
        private static List<ExpressionInfo> CreateDefaultValues(Plot plot, int count)
        {
            var infos = new List<ExpressionInfo>();
            for (int i = 0; i < count; i++)
            {
                infos.Add(plot.Name + DefaultValueName + i.ToString());
            }

            return infos;
        }
    }
}
