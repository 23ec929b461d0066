/*
 * Backs the chart Series panel, where the user picks a grouping field, a sort order and a layout,
 * and CreateSeriesSettings turns these into a SeriesGrouping2, or null when no grouping is picked.
 * The constructor puts the shared NoneField placeholder at the head of the field list, preselects
 * a grouping through GroupingResolver and preselects the sorting option whose type is None. Two
 * flags set from the plot type tell the view whether layout is selectable and whether percentage
 * stacking is offered.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Represents view data context of Series panel.
	/// </summary>
	internal class ChartSeriesViewModel : ChartFieldContext
	{
		private LayoutType _layoutType;
		private SortingOption _sortingValue;
		private ISchemaField _groupBy;

		public List<ISchemaField> Fields { get; }
		public bool IsLayoutTypeAvailable { get; }
		public bool IsPercentageStackLayoutAvailable { get; }

		public SortingOption[] SortingValues => SortingOptions.Values;

		public SortingOption SortingValue
		{
			get => _sortingValue;
			set => SetProperty(ref _sortingValue, value);
		}

		public ISchemaField GroupBy
		{
			get => _groupBy;
			set => SetProperty(ref _groupBy, value);
		}

		public LayoutType LayoutType
		{
			get => _layoutType;
			set => SetProperty(ref _layoutType, value);
		}

		/// <summary>
		/// Initializes a new instance of ChartSeriesViewModel.
		/// </summary>
		/// <param name="fields">Source fields.</param>
		/// <param name="plotType">The plot type to prepare the grouping.</param>
		public ChartSeriesViewModel(ISchemaField[] fields, DvChartTemplateType plotType)
		{
			Fields = new List<ISchemaField>(fields);
			// Index 0 is the placeholder, so "none" always precedes the real fields.
			Fields.Insert(0, NoneField.None);
			// The null fallback keeps GroupBy set to the placeholder rather than null when the
			// resolver returns null.
			GroupBy = GroupingResolver.ResolveGrouping(fields, plotType) ?? NoneField.None;
			SortingValue = SortingValues.FirstOrDefault(v => v.SortingType == SortingType.None);

			IsLayoutTypeAvailable = plotType == DvChartTemplateType.Polar
				|| plotType == DvChartTemplateType.Spiral
				|| plotType == DvChartTemplateType.Area
				|| plotType == DvChartTemplateType.Line
				|| plotType == DvChartTemplateType.Bar;

			// Area allows a layout choice but not percentage stacking.
			IsPercentageStackLayoutAvailable = plotType == DvChartTemplateType.Bar
				|| plotType == DvChartTemplateType.Line
				|| plotType == DvChartTemplateType.Spiral
				|| plotType == DvChartTemplateType.Polar;
		}

		public SeriesGrouping2 CreateSeriesSettings()
		{
			// This is a reference comparison with the shared placeholder, so a real field that has
			// the same name still counts as a grouping.
			if (GroupBy != NoneField.None)
			{
				return new SeriesGrouping2()
				{
					GroupBy = GroupBy,
					Sorting = SortingValue.SortingType,
					LayoutType = LayoutType,
				};
			}

			return null;
		}
	}
}
