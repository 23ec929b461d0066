/*
 * Computes default sizes in global units for tables, charts and tablixes, and normalizes their row
 * heights. When the drag-and-drop flag is set, each region gets the fixed default width and height
 * from its calculator. Otherwise its width is the report workspace width, and its height is
 * computed from the report type and page settings. The static GetDefaultSize builds a
 * drag-and-drop instance, so it never needs page settings. NormalizeRowSizes hands tables and
 * tablixes to their row normalizers and returns any other item untouched.
 */
using System;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.DataRegionsBuilder;
using GrapeCity.ActiveReports.Design.AI.Reporting.DataRegions.Models;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;
using PageReportLength = GrapeCity.ActiveReports.PageReportModel.Length;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using ComponentSizeCalculator = GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.AIBasedBuilders.IDataRegionSizeCalculator;
	/// <summary>
	/// Services that provide default sizes for report elements.
	/// </summary>
	internal class DataRegionSizer : ComponentSizeCalculator
	{
		/// <summary>
		/// When true, the page settings and the report type are ignored.
		/// </summary>
		private readonly bool _isDndApiCall;
		private readonly PageLayoutSettings _pageSettings;
		private readonly ReportWizardReportType _reportType;

		internal DataRegionSizer(
			bool isDndApiCall,
			PageLayoutSettings pageSettings = null,
			ReportWizardReportType reportType = ReportWizardReportType.RdlMultiSection)
		{
			_isDndApiCall = isDndApiCall;
			// May be null; it is only read on the non-drag-and-drop path.
			_pageSettings = pageSettings;
			_reportType = reportType;
		}

		/// <inheritdoc />
		public ComponentSize GetComponentSize(DataRegionBuilderType dataRegionType)
		{
			PageReportLength width;
			PageReportLength height;
			switch (dataRegionType)
			{
				case DataRegionBuilderType.Table:
					width = _isDndApiCall
						? TableHeightCalculator.GetDefaultWidth()
						: ReportLayoutHelper.CalculateReportWorkspaceWidth(_pageSettings);
					height = _isDndApiCall
						? TableHeightCalculator.GetDefaultHeight()
						: TableHeightCalculator.CalculateTableHeight(_reportType, _pageSettings);
					break;
				case DataRegionBuilderType.Chart:
					width = _isDndApiCall ? ChartSizeCalculator.GetDefaultWidth() : ReportLayoutHelper.CalculateReportWorkspaceWidth(_pageSettings);
					height = _isDndApiCall ? ChartSizeCalculator.GetDefaultHeight() : ChartSizeCalculator.CalculateChartHeight(_reportType, _pageSettings);
					break;
				case DataRegionBuilderType.Tablix:
					width = _isDndApiCall ? TablixSizing.GetDefaultWidth() : ReportLayoutHelper.CalculateReportWorkspaceWidth(_pageSettings);
					height = _isDndApiCall ? TablixSizing.GetDefaultHeight() : TablixSizing.CalculateTablixHeight(_reportType, _pageSettings);
					break;
				default:
					// Any builder type other than Table, Chart or Tablix has no size rule and
					// throws.
					throw new ArgumentOutOfRangeException(nameof(dataRegionType));
			}

			// Both lengths are converted to global units, so width and height share one unit
			// whichever calculator produced them.
			return new ComponentSize(LengthUnitConverter.ConvertToGlobalUnits(width), LengthUnitConverter.ConvertToGlobalUnits(height));
		}

		/// <summary>
		/// Returns the size that should be used for the item added via drag and drop control.
		/// </summary>
		internal static ComponentSize GetDefaultSize(DataRegionBuilderType dataRegionType)
		{
			return new DataRegionSizer(true).GetComponentSize(dataRegionType);
		}

		/// <inheritdoc />
		public ReportItem NormalizeRowSizes(ReportItem item)
		{
			// Table is checked before Tablix; an item that matches neither, including null, is
			// returned as it was passed in.
			var table = item as Table;
			if (table != null)
			{
				return TableRowNormalizer.Normalize(table);
			}

			var tablix = item as Tablix;
			if (tablix != null)
			{
				return TablixRowNormalizer.Normalize(tablix);
			}


			return item;
		}
	}
}
