/*
 * Holds the settings of one tablix row grouping on top of the shared grouping base. A new grouping
 * starts with a total row that is shown first. Page breaks start on unless the report is an RDL
 * dashboard. Turning the total row off also clears the show-first flag, so the two settings stay
 * consistent.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping
{
    internal class TablixRowGroupingViewModel : GroupingBaseViewModel
    {
        private bool _includeTotalRow;
        private bool _displayTotalRowFirst;
        private ReportWizardReportType _reportType;

        public TablixRowGroupingViewModel(IEnumerable<ISchemaField> selectedFields, ReportWizardReportType reportType)
            : base(selectedFields)
        {
            _reportType = reportType;
            IncludeTotalRow = true;
            DisplayTotalRowFirst = true;
            // The default follows the report type, so a dashboard starts with this set to false.
            StartEachGroupOnNewPage = IsPageSettingsAllowed;
        }

        public bool IsPageSettingsAllowed
        {
            get
            {
                return (_reportType != ReportWizardReportType.RdlDashboard);
            }
        }

        public bool IncludeTotalRow
        {
            get => _includeTotalRow;
            set
            {
                SetProperty(() => IncludeTotalRow, ref _includeTotalRow, value);
                // The flag is cleared after the IncludeTotalRow change is raised. Setting the
                // total row back to true leaves DisplayTotalRowFirst as it was.
                if (!value)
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
