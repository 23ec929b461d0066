/*
 * Plain settings objects that carry a chart wizard's choices: plot type, dataset name, styles
 * root, category and series grouping, ranges and value settings. The value settings are an open
 * sequence of ChartValueSettingsBase items, such as those yielded by
 * ChartValuesViewModel.CreateValueSettings. Each subclass reports a fixed ChartValueType so
 * consumers can tell single-field aggregate values from two-field range values.
 */
using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ChartSettings : WizardModelBase
	{
		public ChartSettings()
		{
		}

		public CategoriesGrouping CategoriesSettings { get; set; }

		public SeriesGrouping2 SeriesSettings { get; set; }

		public GaugeRangesContainer ChartRangesSettings { get; set; }

		public DvChartTemplateType PlotType { get; set; }

		public IStyleNode StylesRootNode { get; set; }

		public string DataSetName { get; set; }

		public ChartValueSettings ValuesSettings { get; set; }
	}
	internal class CategoriesGrouping
	{
		public SortingType Sorting { get; set; }
		public ISchemaField GroupBy { get; set; }
	}

	internal class ChartValueSettings
	{
		/// <summary>
		/// Can be a lazily evaluated sequence, so enumerating it again may run its source again.
		/// </summary>
		public IEnumerable<ChartValueSettingsBase> Values { get; set; }
	}

	internal abstract class ChartValueSettingsBase
	{
		public abstract ChartValueType ValueType { get; }

		public string Caption { get; set; }
	}

	internal class AggregateValueSettings : ChartValueSettingsBase
	{
		public AggregateType Aggregate { get; set; }

		public ISchemaField Field { get; set; }

		public override ChartValueType ValueType => ChartValueType.Default;
	}

	/// <summary>
	/// Range counterpart of AggregateValueSettings, binding a start and an end field instead of one
	/// aggregated field.
	/// </summary>
	internal class RangeValueSettings : ChartValueSettingsBase
	{
		public ISchemaField StartField { get; set; }

		public ISchemaField EndField { get; set; }

		public override ChartValueType ValueType => ChartValueType.Range;
	}
}
