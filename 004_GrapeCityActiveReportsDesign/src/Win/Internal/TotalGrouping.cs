/*
 * Holds one total grouping's options: whether to add a total row and whether it comes before the
 * group's rows. Page breaks are on by default except for dashboard reports.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class TotalGrouping : GroupingViewModel
    {
        private bool _includeTotalRow;
        private bool _displayTotalRowFirst;
        private ReportWizardReportType _reportType;

        public TotalGrouping(IEnumerable<ISchemaField> selectedFields, ReportWizardReportType reportType) : base(selectedFields)
        {
            _reportType = reportType;
            // Fields are set directly here, so no change events fire during construction.
            _includeTotalRow = true;
            _displayTotalRowFirst = true;
            StartEachGroupOnNewPage = IsPageSettingsAllowed;
        }

        public bool IsPageSettingsAllowed => _reportType != ReportWizardReportType.RdlDashboard;
        public bool IncludeTotalRow
        {
            get => _includeTotalRow;
            set
            {
                SetProperty(() => IncludeTotalRow, ref _includeTotalRow, value);
                // Turning the total row off also clears DisplayTotalRowFirst. Turning it on again
                // leaves that flag false.
                if(!value)
                {
                    DisplayTotalRowFirst = false;
                }
            }
        }

        public bool DisplayTotalRowFirst
        {
            get => _displayTotalRowFirst;
            set => SetProperty(() => DisplayTotalRowFirst, ref _displayTotalRowFirst, value);
        }
    }
}
