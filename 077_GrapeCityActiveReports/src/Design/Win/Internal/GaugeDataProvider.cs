/*
 * Narrows schema fields by data type and builds the matching aggregate lists, for the chart and
 * gauge setup in the data binding wizard. Each FieldFilter subclass keeps the array it was given
 * and returns a filtered copy from GetFields. The type checks themselves are left to
 * FieldTypeChecks. GaugeRangeCollectionModel gives an editor a list of gauge range rows and turns
 * those rows into GaugeRangeSettings when asked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal sealed class FallbackFieldFilter : FieldFilter
    {
        private readonly ISchemaField[] _fields;

        public FallbackFieldFilter(ISchemaField[] fields)
        {
            _fields = fields;
        }

        public override ISchemaField[] GetFields(DvChartTemplateType type)
        {
            switch (type)
            {
                // For gauges, numeric fields are preferred. If none exist, all fields are offered
                // instead, so the list is empty only when the input is empty. For example,
                // {Name:string, Qty:int} gives {Qty}, while {Name, City} gives both.
                case DvChartTemplateType.Gauge:
                    var numericFields = new NumericFieldFilter(_fields).GetFields(type);
                    return numericFields.Count() > 0 ? numericFields : _fields;
                // Every other template type gets the fields unfiltered.
                default:
                    return _fields;
            }
        }
    }

    internal sealed class NumericFieldFilter : FieldFilter
    {
        private readonly ISchemaField[] _fields;

        public NumericFieldFilter(ISchemaField[] fields)
        {
            _fields = fields;
        }

        public override ISchemaField[] GetFields(DvChartTemplateType type)
        {
            return _fields.Where(IsNumericFieldType).ToArray();
        }
    }

    internal sealed class TextFieldFilter : FieldFilter
    {
        private readonly ISchemaField[] _fields;

        public TextFieldFilter(ISchemaField[] fields)
        {
            _fields = fields;
        }

        public override ISchemaField[] GetFields(DvChartTemplateType type)
        {
            // Keeps exactly the fields that the numeric check rejects, so this filter and
            // NumericFieldFilter split any input between them.
            return _fields.Where(field => !IsNumericFieldType(field)).ToArray();
        }
    }

    internal sealed class DateFieldFilter : FieldFilter
    {
        private readonly ISchemaField[] _fields;

        public DateFieldFilter(ISchemaField[] fields)
        {
            _fields = fields;
        }

        public override ISchemaField[] GetFields(DvChartTemplateType type)
        {
            return _fields.Where(IsDateFieldType).ToArray();
        }
    }

    internal abstract class FieldFilter
    {
        public abstract ISchemaField[] GetFields(DvChartTemplateType type);

        public bool IsNumericFieldType(ISchemaField field)
        {
            // A null field, or one with a null DataType, is checked as if it were a string.
            var dataType = field?.DataType ?? typeof(string);

            return FieldTypeChecks.IsNumericFieldType(dataType);
        }

        public bool IsDateFieldType(ISchemaField field)
        {
            var dataType = field?.DataType ?? typeof(string);

            return FieldTypeChecks.IsDateFieldType(dataType);
        }
    }

    internal static class AggregationFactory
    {
        /// <summary>
        /// The type is used only for the date check; whether the field is numeric is decided by the
        /// caller. With isNumeric true the list has 13 entries: 5 base, 6 statistical, then Min and
        /// Max. A non-numeric date type gets 7, and any other type gets 5.
        /// </summary>
        internal static IReadOnlyList<AggregateType> GetAggregations(Type type, bool isNumeric)
        {
            var aggregations = new List<AggregateType>
            {
                AggregateType.None,
                AggregateType.Count,
                AggregateType.CountDistinct,
                AggregateType.CountOfAll,
                AggregateType.List,
            };

            if (isNumeric)
            {
                aggregations.Add(AggregateType.Average);
                aggregations.Add(AggregateType.Sum);
                aggregations.Add(AggregateType.PopulationStandardDeviation);
                aggregations.Add(AggregateType.PopulationVariance);
                aggregations.Add(AggregateType.StandardDeviation);
                aggregations.Add(AggregateType.Variance);
            }

            bool isDate = FieldTypeChecks.IsDateFieldType(type);

            if (isNumeric || isDate)
            {
                aggregations.Add(AggregateType.Min);
                aggregations.Add(AggregateType.Max);
            }

            return aggregations;
        }
    }

    internal class GaugeRangeCollectionModel : ActiveModel
    {
        private List<GaugeRangeValue> _values;

        public GaugeRangeCollectionModel(ISchemaField[] fields)
        {
            Fields = fields;

            _values = new List<GaugeRangeValue>();
            // The editor calls CreateItem whenever it needs a new row.
            Values = new CollectionEditor2<GaugeRangeValue>(CollectionEditorAction.All, _values)
            {
                CreateItem = CreateGaugeRangeValue
            };
        }

        internal ISchemaField[] Fields { get; }

        /// <summary>
        /// A new row starts on the first field, or on null when Fields is empty. It gets a callback
        /// that returns _values on each call, so the row sees the list's current contents.
        /// </summary>
        private GaugeRangeValue CreateGaugeRangeValue() =>
            new GaugeRangeValue(Fields.FirstOrDefault(), () => _values);

        internal CollectionEditor2<GaugeRangeValue> Values { get; }

        internal int CountValues => _values == null ? 0 : _values.Count;

        /// <summary>
        /// This is deferred: every enumeration walks _values as it stands at that moment and builds
        /// fresh settings for each row.
        /// </summary>
        public IEnumerable<GaugeRangeSettings> CreateRangesSettings()
        {
            foreach (var row in _values)
            {
                yield return row.CreateGaugeRangeSettings();
            }
        }
    }

    internal class GaugeRangesContainer
    {
        /// <summary>
        /// Holds the sequence as given. If it is the lazy result of CreateRangesSettings, it is
        /// evaluated again on each enumeration.
        /// </summary>
        public IEnumerable<GaugeRangeSettings> Ranges { get; set; }
    }
}
