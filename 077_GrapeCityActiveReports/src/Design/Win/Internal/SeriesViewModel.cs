using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Holds the series-grouping choices for a chart: the field list with None in front, the
	/// group-by field, a sort option and a layout type. The constructor preselects the group-by
	/// field through SeriesGroupingResolver and derives from the plot type which layout options
	/// apply. CreateSeriesSettings packs the selection into a SeriesGrouping2, or returns null when
	/// None is selected.
	/// </summary>
	internal class SeriesViewModel : GroupingViewModelBase
	{
		#region Properties

		public List<ISchemaField> Fields { get; }
		public bool IsLayoutTypeAvailable { get; }
		public bool IsPercentageStackLayoutAvailable { get; }
		public SortingOption[] SortingValues => SortingOptions.Values;

		public SortingOption SortingValue
		{
			get => _sortingValue;
			set => SetProperty( ref _sortingValue, value );
		}

		public ISchemaField GroupBy
		{
			get => _groupBy;
			set => SetProperty( ref _groupBy, value );
		}

		public LayoutType LayoutType
		{
			get => _layoutType;
			set => SetProperty( ref _layoutType, value );
		}

		#endregion

		#region Constructors

		public SeriesViewModel( ISchemaField[] fields, DvChartTemplateType plotType )
		{
			Fields = new List<ISchemaField>( fields );
			Fields.Insert( 0, NoneSchemaField.None );
			// The coalesce turns a null result into the sentinel, so GroupBy is never left null by
			// construction.
			GroupBy = SeriesGroupingResolver.ResolveGrouping( fields, plotType ) ?? NoneSchemaField.None;
			// Requires an option with SortingType.None; otherwise SortingValue stays null and
			// CreateSeriesSettings cannot read its SortingType.
			SortingValue = SortingValues.FirstOrDefault( option => option.SortingType == SortingType.None );
			// Column is included here even though SeriesGroupingResolver never preselects a field
			// for it.
			IsLayoutTypeAvailable = plotType == DvChartTemplateType.Polar ||
			                        plotType == DvChartTemplateType.Spiral ||
			                        plotType == DvChartTemplateType.Area ||
			                        plotType == DvChartTemplateType.Column ||
			                        plotType == DvChartTemplateType.Bar;
			// Area allows a layout choice but not percentage stacking; Bar, Column, Spiral and
			// Polar allow both.
			IsPercentageStackLayoutAvailable = plotType == DvChartTemplateType.Bar ||
			                                   plotType == DvChartTemplateType.Column ||
			                                   plotType == DvChartTemplateType.Spiral ||
			                                   plotType == DvChartTemplateType.Polar;
		}

		#endregion

		#region Methods

		public SeriesGrouping2 CreateSeriesSettings()
		{
			// Reference check against the shared sentinel; any real field produces settings.
			if ( GroupBy != NoneSchemaField.None )
			{
				return new SeriesGrouping2
				{
					GroupBy = GroupBy,
					Sorting = SortingValue.SortingType,
					LayoutType = LayoutType
				};
			}

			return null;
		}

		#endregion

		#region Fields

		private LayoutType _layoutType;

		private SortingOption _sortingValue;

		private ISchemaField _groupBy;

		#endregion
	}
}
