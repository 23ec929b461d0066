/*
 * Models one chart value bound to a single schema field with an aggregate, keeping its caption and
 * default aggregation in step with the chosen field. Setting Field may rename the caption through
 * GetCaption, which asks the supplied accessor for the sibling values so the name stays distinct,
 * and then picks an aggregate from the field's data type and the plot type. CreateValueSettings
 * copies the caption, field and aggregate into an AggregateValueSettings, and GetSelectedFields
 * reports the single bound field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ChartFieldValue : ChartValueBase
    {
        private AggregateType _aggregate;
        private GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField _field;
        private bool _allowedAggregation;
        private bool _isReadOnlyCaption;
        private DvChartTemplateType _plotType;

        /// <summary>
        /// Returns the current list of sibling chart values. GetCaption calls it on every caption
        /// computation, so it must be set before Field is assigned.
        /// </summary>
        private Func<List<ChartValueBase>> _getValuesFunc;

        public ChartFieldValue(string caption, GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField field, Func<List<ChartValueBase>> getFunc, DvChartTemplateType plotType, bool allowedAggregation = true, bool isReadOnlyCaption = false)
        {
            _getValuesFunc = getFunc;
            _plotType = plotType;
            _allowedAggregation = allowedAggregation;
            _isReadOnlyCaption = isReadOnlyCaption;
            // Field is assigned only after the other fields are set because its setter reads
            // _getValuesFunc, _isReadOnlyCaption, _allowedAggregation and _plotType. A non-null
            // caption argument then replaces whatever caption the setter produced.
            Field = field;
            Caption = caption ?? GetCaption(field);
        }

        public bool AllowedAggregation
        {
            get { return _allowedAggregation; }
        }

        public bool IsReadOnlyCaption
        {
            get { return _isReadOnlyCaption; }
        }

        private string GetCaption(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField schemaField)
        {
            var caption = CaseSplitter.Convert(schemaField?.Name);

            // Counts the other values whose captions begin with the base caption and appends that
            // count. For example, if the converted name is "Unit Price" and "Unit Price" and "Unit
            // Price1" already exist, the caption becomes "Unit Price2". The ReferenceEquals test
            // keeps this value from counting itself when its caption is recomputed.
            var c = _getValuesFunc().Count(v => v.Caption.StartsWith(caption) && !ReferenceEquals(v, this));
            if (c > 0) caption += c.ToString();
            return caption;
        }

        /// <summary>
        /// Gets of sets aggregation of selected field.
        /// </summary>
        public AggregateType Aggregate
        {
            get { return _aggregate; }
            set { SetProperty(() => Aggregate, ref _aggregate, value); }
        }

        /// <summary>
        /// Gets of sets selected field.
        /// </summary>
        public GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField Field
        {
            get { return _field; }
            set {
                SetProperty(ref _field, value, null, nameof(Field));
                if (!string.IsNullOrEmpty(_field?.Name))
                {
                    // The caption is regenerated only for a named field, only when the current
                    // caption differs from that name ignoring case, and only when the caption is
                    // not read-only.
                    if (!string.Equals(_field?.Name, Caption, StringComparison.InvariantCultureIgnoreCase) && !_isReadOnlyCaption)
                    {
                        Caption = GetCaption(_field);
                    }
                }
                // A null field leaves the previous aggregate unchanged.
                if (_field != null)
                {
                    UpdateAggregation();
                }
            }
        }

        private bool IsFinancialChart
        {
            get
            {
                return _plotType == DvChartTemplateType.HighLowOpenClose ||
                    _plotType == DvChartTemplateType.HighLowClose || _plotType == DvChartTemplateType.Candlestick;
            }
        }

        internal IEnumerable<AggregateType> GetAggregations()
        {
            return AggregationFactory.GetAggregations(SourceFieldType, IsNumericFieldType);
        }

        private Type SourceFieldType
        {
            get
            {
                // With no field the type falls back to string, and that is what AggregationFactory
                // and FieldTypeChecks receive.
                return _field?.DataType ?? typeof(string);
            }
        }

        private bool IsNumericFieldType
        {
            get { return FieldTypeChecks.IsNumericFieldType(SourceFieldType); }
        }

        private void UpdateAggregation()
        {
            // Financial plots (high-low-open-close, high-low-close and candlestick) and values
            // with aggregation disallowed get None. Otherwise numeric fields default to Sum and
            // all other fields to Count.
            if (!_allowedAggregation || IsFinancialChart)
            {
                Aggregate = AggregateType.None;
                return;
            }
            Aggregate = IsNumericFieldType ? AggregateType.Sum : AggregateType.Count;
        }

        /// <summary>
        /// Gets value data settings.
        /// </summary>
        public override ChartValueSettingsBase CreateValueSettings()
        {
            return new AggregateValueSettings { Caption = Caption, Field = Field, Aggregate = Aggregate };
        }

        public override IEnumerable<GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaField> GetSelectedFields()
        {
            yield return Field;
        }
    }
}
