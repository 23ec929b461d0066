/*
 * Builds placeholder encodings for a plot whose fields may not be bound yet. MakeStabEncodings
 * chooses, per chart type, which encoding slots are stubbed, copied or left at the defaults of a
 * new PlotEncodings. Value encodings are rebuilt from generated names every time, while the
 * category, detail and aggregate helpers return the plot's own encoding whenever it already has
 * items. Generated value names join the plot name, "Value" and an index: a plot named P with two
 * values gets PValue0 and PValue1. Text encodings are always copied, and a chart type without a
 * case throws.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel.DV;
using static GrapeCity.ActiveReports.PageReportModel.DV.ValueAggregateEncoding;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
    internal static class PlotEncodingStub
    {
        /// <summary>
        /// Placeholder field names used when an encoding slot has no items.
        /// </summary>
        private const string DefaultValueName = "Value";
        private const string DefaultCategoryName = "Category";
        private const string DefaultDetailName = "Detail";
        private const string DefaultSizeName = "Size";
        private const string DefaultColorName = "Color";
        private const string DefaultShapeName = "Shape";
        private const string DefaultTextName = "Text";

        public static PlotEncodings MakeStabEncodings(Plot plot)
        {
            // Details are grouped by category only for the BubbleByCategory subtype and by series
            // otherwise; every stubbed detail in the switch gets this grouping.
            DetailEncoding.GroupType bubbleGroupType =
                plot.PlotChartSubtype == PlotChartSubtype.BubbleByCategory ? DetailEncoding.GroupType.ByCategory : DetailEncoding.GroupType.BySeries;
            var encodings = new PlotEncodings();
            encodings.Texts = plot.Encodings.Texts; //never stubbed
            switch (plot.PlotChartType)
            {
                // Empty returns the plot's own encodings object rather than a copy, so changes
                // made by the caller reach the plot model.
                case PlotChartType.Empty:
                    encodings = plot.Encodings;
                    break;
                case PlotChartType.Bar:
                case PlotChartType.Column:
                case PlotChartType.Pie:
                case PlotChartType.Donut:
                case PlotChartType.GaugeRadial:
                    // Values are replaced outright with generated names, even when the plot
                    // already binds value fields.
                    encodings.Values = MakeSimpleStubValue(plot);
                    encodings.Category = MakeStubCategory(plot.Encodings.Category);
                    encodings.Details = MakeStubDetails(plot.Encodings.Details, bubbleGroupType);
                    encodings.Color = MakeStubAggregateEncoding(plot.Encodings.Color, DefaultColorName, AggregateType.First);
                    break;
                case PlotChartType.Scatter:
                case PlotChartType.Timeline:
                    encodings.Values = MakeSimpleStubValue(plot);
                    encodings.Category = MakeStubCategory(plot.Encodings.Category);
                    encodings.Details = MakeStubDetails(plot.Encodings.Details, bubbleGroupType);
                    encodings.Color = MakeStubAggregateEncoding(plot.Encodings.Color, DefaultColorName, AggregateType.First);
                    // Scatter and Timeline pass shape and size through without stubbing them.
                    encodings.Shape = plot.Encodings.Shape;
                    encodings.Size = plot.Encodings.Size;
                    break;
                // Stock leaves Category at the PlotEncodings default instead of stubbing it.
                case PlotChartType.Stock:
                    encodings.Values = MakeSimpleStubValue(plot);
                    encodings.Details = MakeStubDetails(plot.Encodings.Details, bubbleGroupType);
                    encodings.Color = MakeStubAggregateEncoding(plot.Encodings.Color, DefaultColorName, AggregateType.First);
                    break;
                case PlotChartType.Line:
                    encodings.Values = MakeSimpleStubValue(plot);
                    // Line and Spline differ only in the detail stub's sort order, ascending for
                    // Line and descending for Spline. That order applies only when the plot has no
                    // details of its own.
                    encodings.Details = MakeStubDetails(plot.Encodings.Details, bubbleGroupType, SortType.Ascending);
                    encodings.Color = MakeStubAggregateEncoding(plot.Encodings.Color, DefaultColorName, AggregateType.First);
                    break;
                case PlotChartType.Spline:
                    encodings.Values = MakeSimpleStubValue(plot);
                    encodings.Details = MakeStubDetails(plot.Encodings.Details, bubbleGroupType, SortType.Descending);
                    encodings.Color = MakeStubAggregateEncoding(plot.Encodings.Color, DefaultColorName, AggregateType.First);
                    break;
                case PlotChartType.Point:
                case PlotChartType.CandleStick:
                    // Two generated values per plot; category, details and color pass through, and
                    // only shape is stubbed with a First aggregate.
                    encodings.Values = MakeSimpleStubValue(plot, 2);
                    encodings.Category = plot.Encodings.Category;
                    encodings.Details = plot.Encodings.Details;
                    encodings.Color = plot.Encodings.Color;
                    encodings.Shape = MakeStubAggregateEncoding(plot.Encodings.Shape, DefaultShapeName, AggregateType.First);
                    break;
                case PlotChartType.Bubble:
                    encodings.Values = MakeSimpleStubValue(plot, 2);
                    encodings.Category = plot.Encodings.Category;
                    encodings.Details = plot.Encodings.Details;
                    encodings.Color = plot.Encodings.Color;
                    // Size is stubbed with the enum's default aggregate, not with First.
                    encodings.Size = MakeStubAggregateEncoding(plot.Encodings.Size, DefaultSizeName);
                    break;
                case PlotChartType.RangeBar:
                case PlotChartType.PolarRange:
                case PlotChartType.BollingerBand:
                case PlotChartType.Envelope:
                    // One complex value whose keys lower and upper map to PValue0 and PValue1 for
                    // a plot named P.
                    encodings.Values = MakeComplexStubValue(plot, new string[] { "lower", "upper" });
                    encodings.Category = MakeStubCategory(plot.Encodings.Category);
                    encodings.Details = MakeStubDetails(plot.Encodings.Details, bubbleGroupType);
                    encodings.Color = MakeStubAggregateEncoding(plot.Encodings.Color, DefaultColorName, AggregateType.First);

                    break;
                case PlotChartType.HighLowOpenClose:
                    encodings.Values = MakeComplexStubValue(plot, new string[] { "high", "low", "open", "close" });
                    // Financial types name the placeholder category CategoryDate and stub neither
                    // details nor color.
                    encodings.Category = MakeStubCategory(plot.Encodings.Category, "CategoryDate");
                    break;
                case PlotChartType.HighLowClose:
                    encodings.Values = MakeComplexStubValue(plot, new string[] { "high", "low", "close" });
                    encodings.Category = MakeStubCategory(plot.Encodings.Category, "CategoryDate");
                    break;
                case PlotChartType.BoxChart:
                    encodings.Values = MakeComplexStubValue(plot, new string[] { "high", "low", "open", "close" });
                    encodings.Category = MakeStubCategory(plot.Encodings.Category, "CategoryDate");
                    break;
                case PlotChartType.Waterfall:
                    encodings.Values = MakeSimpleStubValue(plot);
                    encodings.Category = MakeStubCategory(plot.Encodings.Category);
                    encodings.Details = MakeStubDetails(plot.Encodings.Details, bubbleGroupType);
                    encodings.Color = MakeStubAggregateEncoding(plot.Encodings.Color, "Color", AggregateType.First);
                    break;
                case PlotChartType.Pareto:
                    // Pareto takes one generated value and a stubbed size; details and color are
                    // copied.
                    encodings.Values = MakeSimpleStubValue(plot, 1);
                    encodings.Category = MakeStubCategory(plot.Encodings.Category);
                    encodings.Details = plot.Encodings.Details;
                    encodings.Color = plot.Encodings.Color;
                    encodings.Size = MakeStubAggregateEncoding(plot.Encodings.Size, DefaultSizeName);
                    break;
                case PlotChartType.GaugeBar:
                    // Gauge bars get three separate value encodings instead of one encoding with
                    // several items.
                    encodings.Values = MakeGaugeStubValues(plot);
                    encodings.Color = plot.Encodings.Color;
                    break;
                default:
                    // Any chart type not listed above ends up here.
                    throw new ArgumentOutOfRangeException();
            }
            return encodings;
        }

        /// <summary>
        /// Builds three value encodings, each with a single field named Range1, Range2 or Range3;
        /// unlike the other value stubs, the names do not depend on the plot.
        /// </summary>
        private static Collection<ValueAggregateEncoding> MakeGaugeStubValues(Plot plot)
        {
            var ranges = new string[] { "Range1", "Range2", "Range3" };
            var result = new Collection<ValueAggregateEncoding>();
            foreach (var range in ranges)
            {
                var encodingFields = new Collection<FieldItem>();
                encodingFields.Add(new FieldItem(range));
                var field = new SimpleField { Items = encodingFields };
                var valueEncoding = new ValueAggregateEncoding() { Field = field };
                result.Add(valueEncoding);
            }

            return result;
        }

        /// <summary>
        /// Wraps count generated names in one SimpleField. For example, count 2 on plot Sales gives
        /// items SalesValue0 and SalesValue1 inside a single ValueAggregateEncoding.
        /// </summary>
        private static Collection<ValueAggregateEncoding> MakeSimpleStubValue(Plot plot, int count = 1)
        {
            var values = CreateDefaultValues(plot, count);
            var field = new SimpleField { Items = new Collection<FieldItem>(values.Select(e => new FieldItem(e)).ToList()) };
            var valueEncoding = new ValueAggregateEncoding() { Field = field };
            return new Collection<ValueAggregateEncoding> { valueEncoding };
        }

        /// <summary>
        /// A category with at least one item is returned unchanged, as the same instance. Otherwise
        /// a new encoding is built holding one item named defaultName, or Category when no name is
        /// given.
        /// </summary>
        private static CategoryEncoding MakeStubCategory(CategoryEncoding category, string defaultName = null)
        {
            if (category.Field.Items.Count > 0)
                return category;
            var result = new CategoryEncoding();
            result.Field.Items.Add(new FieldItem(defaultName ?? DefaultCategoryName));
            return result;
        }

        /// <summary>
        /// Existing details are returned as they are, and grType and sortType are ignored for them.
        /// The stub holds one detail whose Detail field is parsed as an expression, with the
        /// default sorting aggregate.
        /// </summary>
        private static Collection<DetailEncoding> MakeStubDetails(Collection<DetailEncoding> details, DetailEncoding.GroupType grType = default, SortType sortType = SortType.None)
        {
            if (details.Count > 0)
                return details;
            var detail = new DetailEncoding
            {
                Field = new SimpleField { Items = new Collection<FieldItem> { new FieldItem(ExpressionInfo.Parse(DefaultDetailName)) } },
                Group = grType,
                Sort = sortType,
                SortingAggregate = default
            };
            return new Collection<DetailEncoding> { detail };
        }

        private static Collection<ValueAggregateEncoding> MakeComplexStubValue(Plot plot, string[] fields)
        {
            // Names are paired with generated values by position, so the field count fixes both
            // how many values are made and the keys they get.
            var values = CreateComplexValues(CreateDefaultValues(plot, fields.Length), fields);
            var field = new ComplexField { Items = values };
            var valueEncoding = new ValueAggregateEncoding() { Field = field };
            return new Collection<ValueAggregateEncoding> { valueEncoding };
        }

        /// <summary>
        /// An encoding with items is returned unchanged. Otherwise a fresh AggregateEncoding is
        /// built with a single item named after the slot.
        /// </summary>
        private static AggregateEncoding MakeStubAggregateEncoding(AggregateEncoding encoding, string name, AggregateType aggregateType = default)
        {
            if (encoding.Field.Items.Count > 0)
                return encoding;

            // The nested initializer adds to the Field and Items objects that the new
            // AggregateEncoding already holds instead of assigning new ones.
            return new AggregateEncoding { Aggregate = aggregateType, Field = { Items = { new FieldItem(name) } } };
        }

        /// <summary>
        /// Maps fieldNames[i] to values[i], so values needs at least as many entries as there are
        /// names. A repeated name makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private static Dictionary<string, FieldItem> CreateComplexValues(List<ExpressionInfo> values, string[] fieldNames)
        {
            var result = new Dictionary<string, FieldItem>();
            for (int i = 0; i < fieldNames.Length; i++)
            {
                string key = fieldNames[i];
                result.Add(key, new FieldItem(values[i]));
            }
            return result;
        }

        /// <summary>
        /// Generates count names of the form plot name + Value + index, starting at 0. A count of 0
        /// yields an empty list.
        /// </summary>
        private static List<ExpressionInfo> CreateDefaultValues(Plot plot, int count)
        {
            var values = new List<ExpressionInfo>();
            for (int i = 0; i < count; i++)
            {
                string name = plot.Name + DefaultValueName + i;
                // The string is turned into an ExpressionInfo by conversion when it is added.
                values.Add(name);
            }
            return values;
        }
    }
}
