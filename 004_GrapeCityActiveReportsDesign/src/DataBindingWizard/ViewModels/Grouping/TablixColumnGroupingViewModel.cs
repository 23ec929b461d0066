/*
 * View model for one tablix column group, adding total-row options to the base entry. Both
 * total-row flags start on, and page breaks start on only outside dashboard reports.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping
{
    internal class TablixColumnGroupingViewModel : GroupingBaseViewModel
    {
        private bool _includeTotalRow;
        private bool _displayTotalRowFirst;
        private ReportWizardReportType _reportType;

        public TablixColumnGroupingViewModel(IEnumerable<ISchemaField> selectedFields, ReportWizardReportType reportType) : base(selectedFields)
        {
            _reportType = reportType;
            _includeTotalRow = true;
            _displayTotalRowFirst = true;
            // Replaces the base constructor's true default, giving false for RdlDashboard.
            StartEachGroupOnNewPage = IsPageSettingsAllowed;
        }

        /// <summary>
        /// False only for RdlDashboard.
        /// </summary>
        public bool IsPageSettingsAllowed => !(_reportType == ReportWizardReportType.RdlDashboard);

        public bool IncludeTotalRow
        {
            get
            {
                return _includeTotalRow;
            }

            set
            {
                SetProperty(() => IncludeTotalRow, ref _includeTotalRow, value);
                // Turning the total row off also turns off DisplayTotalRowFirst. Turning it on
                // again leaves that flag as it was.
                if (!value)
                    DisplayTotalRowFirst = false;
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
                SetProperty(() => DisplayTotalRowFirst, ref _displayTotalRowFirst, value);
            }
        }
    }
}
