/*
 * Wraps another chart settings builder: it runs that builder first, then gives the X and Y axes a
 * date format when their grouping or the values hold dates. The X axis is formatted when the plot
 * has a category grouping and either the category group-by field or any value field has a date
 * type. The Y axis follows the same rule using the data series and the series group-by. Because
 * the value check is shared, a single date value field formats both axes when both groupings
 * exist.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using static GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI.Definition.TemplateManager;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.ChartPlots.ChartSettingsBuilders;
using GrapeCity.ActiveReports.Design.DataBindingWizard.CommonTools;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common.Tools;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.ChartWizardBuilders.Core.CustomChartSettingsBuilders.LabelsCustomSettingsBuilder
{
	internal class AxisDateFormatSettings : IChartSettingsBuilder
	{
		private ChartTemplateContext _template;
		private readonly ChartWizardModel _model;
		private readonly IChartSettingsBuilder _baseBuilder;

		public AxisDateFormatSettings(ChartTemplateContext template, ChartWizardModel model, IChartSettingsBuilder baseBuilder)
		{
			_template = template;
			_model = model;
			_baseBuilder = baseBuilder;
		}

		public ChartTemplateContext Build()
		{
			// The base builder's result replaces the template passed to the constructor, so the
			// axis settings are applied to whatever the chain produced.
			if (_baseBuilder != null)
				_template = _baseBuilder.Build();

			return SetAxesSettings();
		}

		private ChartTemplateContext SetAxesSettings()
		{
			// A missing X axis ends the method before the Y axis is looked at.
			if (_template?.AxisX == null) return _template;

			if (_template.Plot.CategoryGroupings.FirstOrDefault() != null)
			{
				if (SchemaFieldTypeResolver.IsDateFieldType(_model.CategoriesSettings?.GroupBy?.DataType) || IsContainsDateValue())
					_template.AxisX.Format = TypeResolvers.CreateFormatExpression(ViewModels.Grouping.Columns.FormatType.Date);
			}

			if (_template?.AxisY == null) return _template;
			if (_template.Plot.DataSeries.FirstOrDefault() != null)
			{
				if (SchemaFieldTypeResolver.IsDateFieldType(_model.SeriesSettings?.GroupBy?.DataType) || IsContainsDateValue())
					_template.AxisY.Format = TypeResolvers.CreateFormatExpression(ViewModels.Grouping.Columns.FormatType.Date);
			}
			return _template;
		}

		/// <summary>
		/// Simple values are tested on their field and start/end values on both fields. The first
		/// date type found returns true, and a null ValuesSettings counts as no date.
		/// </summary>
		private bool IsContainsDateValue()
		{
			if (_model.ValuesSettings == null) return false;

			foreach (var value in _model.ValuesSettings.Values)
			{
				if (value is ChartSimpleValueModel simpleValue)
				{
					if (SchemaFieldTypeResolver.IsDateFieldType(simpleValue.Field?.DataType))
						return true;
				}

				if (value is ChartStartEndValueModel startEndValue)
				{
					if (SchemaFieldTypeResolver.IsDateFieldType(startEndValue.StartField?.DataType) || SchemaFieldTypeResolver.IsDateFieldType(startEndValue.EndField?.DataType))
						return true;
				}
			}
			return false;
		}
	}
}
