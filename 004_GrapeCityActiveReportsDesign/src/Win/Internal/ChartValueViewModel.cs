/*
 * Represents one entry in a chart's value list, made up of a source field, an aggregate and a
 * caption, and CreateValueSettings turns it into an AggregateChartValue. Setting Field regenerates
 * the caption from the field name, except when the caption is read-only or already equals that
 * name ignoring case. It also resets the aggregate to Sum for numeric fields and Count for others,
 * or to None for financial plots or when aggregation is disallowed. The getValuesFunc callback
 * supplies the sibling entries, so that generated captions can be numbered apart.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ChartValueViewModel : ValueItemBase
	{
		private AggregateType _aggregate;
		private ISchemaField _field;
		private bool _allowedAggregation, _isReadOnlyCaption;
		private DvChartTemplateType _plotType;
		private Func<List<ValueItemBase>> _getValuesFunc;

		public ChartValueViewModel(string caption, ISchemaField field, Func<List<ValueItemBase>> getValuesFunc, DvChartTemplateType plotType, bool allowedAggregation = true, bool isReadOnlyCaption = false)
		{
			// This must be stored before Field is assigned, because the Field setter calls
			// GetCaption, which invokes this callback.
			_getValuesFunc = getValuesFunc;
			_plotType = plotType;
			_allowedAggregation = allowedAggregation;
			_isReadOnlyCaption = isReadOnlyCaption;
			// The setter may already generate a caption, and the next line then replaces it with
			// the given caption or a freshly generated one.
			Field = field;
			Caption = caption ?? GetCaption(field);
		}
		public bool AllowedAggregation => _allowedAggregation;

		public bool IsReadOnlyCaption => _isReadOnlyCaption;

		private string GetCaption(ISchemaField field)
		{
			var caption = TitleCaseConverter.Convert(field?.Name);
			// Counts the other entries whose caption starts with this one. For example, when
			// "Sales" and "Sales1" already exist, a new Sales field gets the caption "Sales2".
			var sameCaptionCount = _getValuesFunc.Invoke().Count(x => x.Caption.StartsWith(caption) && x != this);
			if (sameCaptionCount > 0)
			{
				caption += sameCaptionCount.ToString();
			}

			return caption;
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
				if (!string.IsNullOrEmpty(_field?.Name))
				{
					if (!string.Equals(_field?.Name, Caption, StringComparison.InvariantCultureIgnoreCase))
					{
						if (!_isReadOnlyCaption)
						{
							Caption = GetCaption(_field);
						}
					}
				}

				if (_field != null)
				{
					UpdateAggregation();
				}
			}
		}

		private bool IsFinancialChart
			=> _plotType == DvChartTemplateType.HighLowOpenClose ||
			 _plotType == DvChartTemplateType.HighLowClose ||
			 _plotType == DvChartTemplateType.Candlestick;

		internal IEnumerable<AggregateType> GetAggregations()
		{
			return AggregationProvider.GetAggregations(SourceFieldType, IsNumericFieldType);
		}

		#region Helpers

		/// <summary>
		/// With no field, the source type falls back to string.
		/// </summary>
		private Type SourceFieldType => Field?.DataType ?? typeof(string);

		private bool IsNumericFieldType => FieldTypeHelper.IsNumericFieldType(SourceFieldType);

		private void UpdateAggregation()
		{
			if (!_allowedAggregation || IsFinancialChart)
			{
				Aggregate = AggregateType.None;
				return;
			}
			Aggregate = IsNumericFieldType ? AggregateType.Sum : AggregateType.Count;
		}

		#endregion

		public override ChartValue CreateValueSettings()
		{
			return new AggregateChartValue()
			{
				Caption = Caption,
				Field = Field,
				Aggregate = Aggregate,
			};
		}

		public override IEnumerable<ISchemaField> GetSelectedFields()
		{
			yield return Field;
		}
	}
}
