/*
 * View model for one stepped grouping. It starts with the total row included and shown first, and
 * with new-page breaks on unless the report is a dashboard. Clearing IncludeTotalRow also clears
 * DisplayTotalRowFirst, but setting it back does not restore it.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SteppedGroup : GroupingViewModel
	{
		private bool _includeTotalRow;
		private bool _displayTotalRowFirst;
		private readonly ReportWizardReportType _reportType;

		public SteppedGroup(IEnumerable<ISchemaField> a, ReportWizardReportType b) : base(a)
		{
			// Stored first because IsPageSettingsAllowed, which is read two lines below, depends
			// on it.
			_reportType = b;
			IncludeTotalRow = true;
			DisplayTotalRowFirst = true;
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
