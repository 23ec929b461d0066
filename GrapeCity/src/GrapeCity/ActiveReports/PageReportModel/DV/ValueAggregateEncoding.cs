using System.Collections.Generic;
using System.Linq;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel.DV
{
    /// <summary>
    /// A value encoding of a plot: a field (simple, or complex for range and stock charts) and the
    /// aggregate applied to it. The nested classes are the plot's other encodings (written from
    /// their callers: PlotEncodings, DVChartSerializer, ChartMapper and ChartRenderer).
    /// </summary>
    public class ValueAggregateEncoding
    {
        public EncodingField Field { get; set; } = new SimpleField();

        public AggregateType Aggregate { get; set; }

        /// <summary>
        /// The field items of the field: a simple field's items, or a complex field's items by
        /// their keys.
        /// </summary>
        public IEnumerable<FieldItem> GetFieldItems()
        {
            return GetItems(Field);
        }

        private static IEnumerable<FieldItem> GetItems(EncodingField field)
        {
            if (field is SimpleField simple)
                return simple.Items;
            if (field is ComplexField complex)
                return complex.Items.Values;
            return Enumerable.Empty<FieldItem>();
        }

        /// <summary>
        /// An encoding on one simple field.
        /// </summary>
        public class Encoding
        {
            public SimpleField Field { get; set; } = new SimpleField();

            public IEnumerable<FieldItem> GetFieldItems()
            {
                return GetItems(Field);
            }
        }

        /// <summary>
        /// The color, shape and size encodings: a field, its aggregate and an action.
        /// </summary>
        public class AggregateEncoding : Encoding
        {
            public AggregateType Aggregate { get; set; }

            public Action Action { get; set; } = new Action();
        }

        /// <summary>
        /// A text encoding: an aggregate encoding shown as label or tooltip.
        /// </summary>
        public class TextAggregateEncoding : AggregateEncoding
        {
            public TextEncodingTarget Target { get; set; }
        }

        /// <summary>
        /// An encoding whose values are sorted: by the order alone, or by a field and its
        /// aggregate (the chart renderer's sort option reads both kinds through it).
        /// </summary>
        public class SortingEncoding : Encoding
        {
            public SortType Sort { get; set; }

            public ExpressionInfo SortingField { get; set; } = ExpressionInfo.EmptyString;

            public AggregateType SortingAggregate { get; set; }
        }

        /// <summary>
        /// The category encoding and how its values are sorted.
        /// </summary>
        public class CategoryEncoding : SortingEncoding
        {
        }

        /// <summary>
        /// A detail encoding: how its series are grouped, whether nulls are left out, and how
        /// they are sorted.
        /// </summary>
        public class DetailEncoding : SortingEncoding
        {
            public enum GroupType
            {
                None,
                Cluster,
                Stack
            }

            public GroupType Group { get; set; }

            public bool ExcludeNulls { get; set; }
        }
    }
}
