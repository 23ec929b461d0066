/*
 * Builds the data-binding model for one chart plot type. It decides from the plot type whether
 * category grouping and series grouping apply, and it creates CategoriesViewModel and
 * SeriesViewModel from the same field array. Both child models are created even when their flag is
 * false. The static IsAvailable reports whether either kind of grouping applies at all.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ChartDataViewModel : ActiveModel
	{
		#region Properties

		public DvChartTemplateType PlotType { get; }
		public bool IsCategoriesAvailable { get; }
		public bool IsSeriesAvailable { get; }
		public List<ISchemaField> Fields { get; }
		public CategoriesViewModel CategoriesViewModel { get; }
		public SeriesViewModel SeriesViewModel { get; }

		public string Caption
		{
			get => _caption;
			set
			{
				// The previous caption is recorded on every set, whether or not the new value
				// differs.
				_oldCaption = _caption;
				SetProperty( ref _caption, value );
			}
		}

		#endregion

		#region Constructors

		public ChartDataViewModel( ISchemaField[] fields, DvChartTemplateType plotType, IEnumerable<ISchemaField> assignedFields )
		{
			PlotType = plotType;
			IsCategoriesAvailable = CheckCategoriesAvailable( plotType );
			IsSeriesAvailable = CheckSeriesAvailable( plotType );
			CategoriesViewModel = new CategoriesViewModel( fields, plotType, assignedFields );
			SeriesViewModel = new SeriesViewModel( fields, plotType );
			// A separate copy without the None entry that the child models prepend to their own
			// lists.
			Fields = new List<ISchemaField>( fields );
		}

		#endregion

		#region Methods

		public static bool IsAvailable( DvChartTemplateType plotType )
		{
			// Pie rejects categories but allows series, so it returns true. Among the listed
			// types, only Gauge is excluded by both switches and returns false.
			return CheckCategoriesAvailable( plotType ) || CheckSeriesAvailable( plotType );
		}

		private static bool CheckCategoriesAvailable( DvChartTemplateType plotType )
		{
			// Any plot type not listed, including Bar and Line, supports categories.
			return plotType switch
			{
				DvChartTemplateType.Gauge or
					DvChartTemplateType.PieStacked or
					DvChartTemplateType.Pie or
					DvChartTemplateType.DoughnutStacked or
					DvChartTemplateType.Doughnut or
					DvChartTemplateType.PyramidStacked or
					DvChartTemplateType.Pyramid or
					DvChartTemplateType.FunnelStacked or
					DvChartTemplateType.Funnel or
					DvChartTemplateType.Scatter or
					DvChartTemplateType.Bubble => false,
				_ => true
			};
		}

		private static bool CheckSeriesAvailable( DvChartTemplateType plotType )
		{
			// Gauge and the three financial plot types take no series grouping; every other type
			// does.
			return plotType switch
			{
				DvChartTemplateType.Gauge or
					DvChartTemplateType.Candlestick or
					DvChartTemplateType.HighLowClose or
					DvChartTemplateType.HighLowOpenClose => false,
				_ => true
			};
		}

		#endregion

		#region Fields

		private AggregateType _aggregate;

		private ISchemaField _field;

		private string _oldCaption;

		private string _caption;

		#endregion
	}
}
