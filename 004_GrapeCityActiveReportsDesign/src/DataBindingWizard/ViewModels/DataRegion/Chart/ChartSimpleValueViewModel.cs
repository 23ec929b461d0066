/*
 * Holds one chart value bound to a single schema field, together with its caption and aggregate,
 * and turns it into a ChartSimpleValueModel. Setting Field drives the rest: it may regenerate the
 * caption from the field name, made unique against the sibling values returned by the supplied
 * delegate. It also resets Aggregate from the chart type and whether the field type is numeric.
 * Financial chart types, and values built with aggregation disallowed, get no aggregate.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.CamelCaseConverter;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart
{
	internal class ChartSimpleValueViewModel : ChartValueBaseViewModel
	{
		private AggregateType _aggregate;
		private ISchemaField _field;
		private bool _allowedAggregation;
		private bool _isReadOnlyCaption;
		private DvChartTemplateType _plotType;
		private Func<List<ChartValueBaseViewModel>> _getValuesFunc;

		/// <summary>
		/// The fields read by the Field setter are assigned first, because setting Field calls
		/// GetCaption and UpdateAggregation. An explicit caption then overrides whatever the setter
		/// produced.
		/// </summary>
		public ChartSimpleValueViewModel(string caption, ISchemaField field, Func<List<ChartValueBaseViewModel>> getValuesFunc,
			DvChartTemplateType plotType, bool allowedAggregation = true, bool isReadOnlyCaption = false)
		{
			_getValuesFunc = getValuesFunc;
			_plotType = plotType;
			_allowedAggregation = allowedAggregation;
			_isReadOnlyCaption = isReadOnlyCaption;
			Field = field;
			Caption = caption ?? GetCaption(field);
		}

		public bool AllowedAggregation => _allowedAggregation;

		public bool IsReadOnlyCaption => _isReadOnlyCaption;

		/// <summary>
		/// Counts sibling captions that begin with the converted name, excluding this value. If any
		/// exist, it appends the smallest number, counting up from that count, that no sibling
		/// uses. Example: siblings "Sales" and "Sales1" give a count of 2, and "Sales2" is free, so
		/// the result is "Sales2".
		/// </summary>
		private string GetCaption(ISchemaField field)
		{
			string s = CamelCaseConverter.Convert(field?.Name);
			var count = _getValuesFunc().Count(x => x.Caption.StartsWith(s) && x != this);
			if (count > 0)
			{
				while (_getValuesFunc().Any(x => x.Caption == s + count.ToString() && x != this))
					count++;
				s += count.ToString();
			}
			return s;
		}

		public AggregateType Aggregate
		{
			get => _aggregate;
			set => SetProperty(() => Aggregate, ref _aggregate, value);
		}

		public ISchemaField Field
		{
			get => _field;
			set
			{
				SetProperty(ref _field, value);
				// The caption is regenerated only when the new name differs from it, ignoring
				// case, and the caption is not read-only. Assigning a null field leaves the
				// current Aggregate untouched.
				if (!string.IsNullOrEmpty(_field?.Name))
				{
					if (!string.Equals(_field?.Name, Caption, StringComparison.InvariantCultureIgnoreCase) && !_isReadOnlyCaption)
					{
						Caption = GetCaption(_field);
					}
				}
				if(_field != null)
					UpdateAggregation();
			}
		}

		private bool IsFinancialChart
		{
			get
			{
				return _plotType == DvChartTemplateType.HighLowOpenClose
					   || _plotType == DvChartTemplateType.HighLowClose
					   || _plotType == DvChartTemplateType.Candlestick;
			}
		}

		internal IEnumerable<AggregateType> GetAggregations()
		{
			return ChartAggregationResolver.GetAggregations(SourceFieldType, IsNumericFieldType);
		}

		/// <summary>
		/// A missing field or data type is resolved as string when choosing aggregations.
		/// </summary>
		private Type SourceFieldType => Field?.DataType ?? typeof(string);

		private bool IsNumericFieldType => SchemaFieldTypeResolver.IsNumericFieldType(SourceFieldType);

		private void UpdateAggregation()
		{
			if (!_allowedAggregation || IsFinancialChart)
			{
				Aggregate = AggregateType.None;
				return;
			}

			Aggregate = IsNumericFieldType ? AggregateType.Sum : AggregateType.Count;
		}

		public override ChartValueBaseModel CreateValueSettings()
		{
			return new ChartSimpleValueModel {Caption = Caption, Field = Field, Aggregate = Aggregate};
		}

		public override IEnumerable<ISchemaField> GetSelectedFields()
		{
			yield return Field;
		}
	}
}
