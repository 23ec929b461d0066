/*
 * Sets date formats on the X and Y axes of a chart context. The context comes from an optional
 * base factory, so this class can wrap another IModelFactory and adjust its result. The X axis
 * gets a date format when the plot has a category grouping and the category group-by field is a
 * known source field. That field must also be date-typed, or some chart value must point at a date
 * field. The Y axis follows the same test but needs a data series instead of a category grouping.
 */
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.AI.Types.DataRegionsBuilder;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal class AxesFormatBuilder : IModelFactory
	{
		private ChartBuildContext _template;
		private ChartDefinition _model;
		private IModelFactory _baseBuilder;
		private ConverterSettings _converterSettings;

		public AxesFormatBuilder(ChartBuildContext template, ChartDefinition model, IModelFactory baseBuilder, ConverterSettings converterSettings)
		{
			_template = template;
			_model = model;
			_baseBuilder = baseBuilder;
			_converterSettings = converterSettings;
		}

		public ChartBuildContext Build()
		{
			if (_baseBuilder != null)
			{
				// The base builder's result replaces the template given to the constructor, so
				// that template is used only when no base builder is supplied.
				_template = _baseBuilder.Build();
			}

			return SetAxesSettings();
		}

		private ChartBuildContext SetAxesSettings()
		{
			// With no X axis the method returns here, so the Y axis is left unformatted as well.
			if (_template?.AxisX == null)
			{
				return _template;
			}

			var categoryGrouping = _template.Plot.CategoryGroupings.FirstOrDefault();
			// When CategorySettings is null the lambda compares against null, so a match needs a
			// source field with a null name.
			var firstSourceField = _converterSettings.SourceFields.FirstOrDefault(x => x.FieldName == _model.CategorySettings?.GroupBy.FieldName);
			if (categoryGrouping != null && firstSourceField != null)
			{
				// A category field that is not a date still gets a date axis format when any Start
				// or Range chart value refers to a date-typed field.
				if (FieldTypeChecks.IsDateFieldType(firstSourceField.FieldType) || IsContainsDateValue())
				{
					_template.AxisX.Format = StyleExpressions.CreateFormatExpression(FormatType.Date);
				}
			}

			if (_template?.AxisY == null)
			{
				return _template;
			}

			var series = _template.Plot.DataSeries.FirstOrDefault();
			var source = _converterSettings.SourceFields.FirstOrDefault(x => x.FieldName == _model.CategorySettings?.GroupBy.FieldName);
			if (series != null && source != null && (FieldTypeChecks.IsDateFieldType(source?.FieldType) || IsContainsDateValue()))
			{
				_template.AxisY.Format = StyleExpressions.CreateFormatExpression(FormatType.Date);
			}

			return _template;
		}

		/// <summary>
		/// Scans ChartValues and returns true at the first Start value whose start field is
		/// date-typed, or the first Range value whose start or end field is. Value names not found
		/// among the source fields are skipped, and a null list returns false.
		/// </summary>
		private bool IsContainsDateValue()
		{
			if (_model.ChartValues == null)
			{
				return false;
			}

			foreach (var value in _model.ChartValues)
			{
				if (value.ValueType == ValueType.Start)
				{
					var startField = _converterSettings.SourceFields.FirstOrDefault(x => x.FieldName == value.Start.FieldName);
					if (startField != null && FieldTypeChecks.IsDateFieldType(startField.FieldType))
					{
						return true;
					}
				}

				if (value.ValueType == ValueType.Range)
				{
					var startField = _converterSettings.SourceFields.FirstOrDefault(x => x.FieldName == value.Start.FieldName);
					var endField = _converterSettings.SourceFields.FirstOrDefault(x => x.FieldName == value.End.FieldName);
					if ((startField != null && FieldTypeChecks.IsDateFieldType(startField.FieldType)) || (endField != null && FieldTypeChecks.IsDateFieldType(endField.FieldType)))
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
