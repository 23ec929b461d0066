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

        /// <summary>
        /// Gauge templates only get numeric fields when at least one exists. Otherwise, and for all
        /// other templates, every field is returned, so the result is empty only if the input is.
        /// </summary>
        public override ISchemaField[] GetFields(DvChartTemplateType type)
        {
            switch (type)
            {
                case DvChartTemplateType.LinearCylinderGauge:
                case DvChartTemplateType.LinearBarGauge:
                case DvChartTemplateType.RadialPointerGauge:
                case DvChartTemplateType.RadialBarGauge:
                    var numericFields = new NumericFieldFilter(_fields).GetFields(type);
                    return numericFields.Count() > 0 ? numericFields : _fields;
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
            // A null field or a null DataType is treated as string, so it counts as neither
            // numeric nor date.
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
        /// These five aggregates apply to any type. Numeric types add the six statistical ones, and
        /// numeric or date types add Min and Max. For example, a DateTime field with isNumeric
        /// false gets 7 entries, and an int field gets 13. The type argument is used only for the
        /// date check.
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
            // The editor works on _values directly, so rows it adds or removes are the ones
            // CreateRangesSettings later reads.
            Values = new CollectionEditor2<GaugeRangeValue>(CollectionEditorAction.All, _values)
            {
                CreateItem = CreateGaugeRangeValue
            };
        }

        internal ISchemaField[] Fields { get; }

        private GaugeRangeValue CreateGaugeRangeValue() =>
            new GaugeRangeValue(Fields.FirstOrDefault(), () => _values);

        internal CollectionEditor2<GaugeRangeValue> Values { get; }

        internal int CountValues => _values == null ? 0 : _values.Count;

        /// <summary>
        /// Enumeration is deferred, so the settings reflect the rows at the time the result is
        /// iterated, in list order.
        /// </summary>
        public IEnumerable<GaugeRangeSettings> CreateRangesSettings()
        {
            foreach (var row in _values)
            {
                yield return row.CreateGaugeRangeSettings();
            }
        }
    }

    internal class GaugeRangeValue : ActiveModel
    {
        private AggregateType _aggregate;
        private ISchemaField _field;
        private Color _color;
        private IEnumerable<Color> _allColors;
        private string _name;
        private Func<List<GaugeRangeValue>> _getValuesFunc;

        public GaugeRangeValue(ISchemaField field, Func<List<GaugeRangeValue>> getValuesFunc)
        {
            // This must be assigned before Field is set, because the Field setter calls GetName,
            // which reads the list through this delegate.
            _getValuesFunc = getValuesFunc;
            this.Field = field;
            // The Field setter has already computed a name, but the item may not be in the list
            // yet. Recomputing here keeps the result consistent with the list as it stands now.
            _name = GetName(field);

            _allColors = ColorListBox.GetColors(false);

            SetDefaults();
        }

        /// <summary>
        /// First() requires ColorListBox.GetColors to return at least one colour, or construction
        /// throws.
        /// </summary>
        private void SetDefaults() => _color = _allColors.First();

        public string Name => _name ?? string.Empty;

        public AggregateType Aggregate
        {
            get => _aggregate;
            set => SetProperty(ref _aggregate, value);
        }

        public string Color
        {
            get => _color.Name;
            set
            {
                // A name not found in the colour list yields the default Color value rather than
                // keeping the current colour.
                var color = GetColor(value);
                SetProperty(ref _color, color);
            }
        }

        private Color GetColor(string name) => _allColors.FirstOrDefault(b => b.Name == name);

        internal string[] GetColorList() => _allColors.Select(a => a.Name).ToArray();

        public ISchemaField Field
        {
            get => _field;
            set
            {
                SetProperty(ref _field, value);
                // The name is recomputed even when the value is null, which gives an empty name.
                // The aggregate is only reset for a non-null field.
                _name = GetName(value);

                if (_field != null)
                {
                    UpdateAggregation();
                }
            }
        }

        internal IEnumerable<AggregateType> GetAggregations() =>
            AggregationFactory.GetAggregations(SourceFieldType, IsNumericFieldType);

        private Type SourceFieldType => _field?.DataType ?? typeof(string);

        private bool IsNumericFieldType => FieldTypeChecks.IsNumericFieldType(SourceFieldType);

        private void UpdateAggregation()
        {
            // Numeric fields default to Average. Every other type, including dates, defaults to
            // Count, which AggregationFactory always offers.
            Aggregate = IsNumericFieldType ? AggregateType.Average : AggregateType.Count;
        }

        private string GetName(ISchemaField field)
        {
            if (field == null)
            {
                return string.Empty;
            }

            string name = CaseSplitter.Convert(field?.Name);

            // This counts every other item whose name starts with the base name, including ones
            // that already carry a number. For example, if "Sales" and "Sales1" exist, the count
            // is 2 and the new name becomes "Sales2". The item itself is excluded so that renaming
            // it does not count it against itself.
            int repeatNameCount = _getValuesFunc().Count(b => b.Name.StartsWith(name) && b != this);

            if (repeatNameCount > 0)
                name += repeatNameCount.ToString();

            return name;
        }

        /// <summary>
        /// The Color here is the System.Drawing value, not the name exposed by the Color property.
        /// </summary>
        public GaugeRangeSettings CreateGaugeRangeSettings()
        {
            return new GaugeRangeSettings
            {
                SchemaField = Field,
                Aggregate = Aggregate,
                Color = _color,
                Name = Name,
            };
        }
    }

    internal class GaugeRangeSettings
    {
        public ISchemaField SchemaField { get; set; }

        public AggregateType Aggregate { get; set; }

        public Color Color { get; set; }

        public string Name { get; set; }
    }

    internal class GaugeRangesContainer
    {
        public IEnumerable<GaugeRangeSettings> Ranges { get; set; }
    }
}
