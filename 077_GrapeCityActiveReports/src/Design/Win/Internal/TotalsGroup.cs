/*
 * View model for one totals grouping. It starts with the total row included and shown first, and
 * with page breaks on unless the report is a dashboard. It clears DisplayTotalRowFirst whenever
 * the total row is turned off.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TotalsGroup : GroupingViewModel
	{
		private bool _includeTotalRow;
		private bool _displayTotalRowFirst;
		private readonly ReportWizardReportType _reportType;

		public TotalsGroup(IEnumerable<ISchemaField> a, ReportWizardReportType b) : base(a)
		{
			// Stored first because IsPageSettingsAllowed, which is read below, depends on it.
			_reportType = b;
			// These defaults go straight to the fields, bypassing the property setters and their
			// SetProperty calls.
			_includeTotalRow = true;
			_displayTotalRowFirst = true;
			StartEachGroupOnNewPage = IsPageSettingsAllowed;
		}

		public bool IsPageSettingsAllowed
		{
			get
			{
				return !(_reportType == ReportWizardReportType.RdlDashboard);
			}
		}

		public bool IncludeTotalRow
		{
			get
			{
				return _includeTotalRow;
			}
			set
			{
				SetProperty<bool>((() => IncludeTotalRow), ref _includeTotalRow, value);

				if (false == value) 
				{
					DisplayTotalRowFirst = false;
				}
			}
		}

		public bool DisplayTotalRowFirst
		{
			get
			{
				return _displayTotalRowFirst;
			}
			set
			{
				SetProperty<bool>((() => DisplayTotalRowFirst), ref _displayTotalRowFirst, value);
			}
		}
	}
}
