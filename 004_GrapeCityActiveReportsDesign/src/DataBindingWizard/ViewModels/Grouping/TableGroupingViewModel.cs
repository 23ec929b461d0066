/*
 * View model for one table group, adding header and footer options to the base entry. Initial
 * values come from the parent step's IsRowsLayout at construction and from whether the report type
 * is RdlDashboard. Switching off the header also clears RepeatGroupHeader and IsExpandCollapse,
 * and switching off the footer clears RepeatGroupFooter. Switching them back on restores nothing.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping
{
    internal class TableGroupingViewModel : GroupingBaseViewModel
    {
        private bool _includeGroupHeader;
        private bool _includeGroupFooter;
        private bool _repeatGroupHeader;
        private bool _repeatGroupFooter;
        private ReportWizardReportType _reportType;

        public TableGroupingViewModel(IReadOnlyCollection<ISchemaField> selectedFields, ReportWizardReportType reportType, TableGroupingsViewModel groupingsViewModel) : base(selectedFields)
        {
            _reportType = reportType;
            // The first four values are written to fields directly. The last two go through the
            // setters and replace the base constructor's true defaults.
            _includeGroupFooter = true;
            _includeGroupHeader = groupingsViewModel.IsRowsLayout;
            // For a rows layout in a non-dashboard report, every option starts on. For a non-rows
            // layout in a dashboard, only IncludeGroupFooter starts on.
            _repeatGroupHeader = groupingsViewModel.IsRowsLayout && IsPageSettingsAllowed;
            _repeatGroupFooter = IsPageSettingsAllowed;
            StartEachGroupOnNewPage = IsPageSettingsAllowed;
            IsExpandCollapse = groupingsViewModel.IsRowsLayout;
        }

        /// <summary>
        /// False only for RdlDashboard; every other report type allows page settings.
        /// </summary>
        public bool IsPageSettingsAllowed => !(_reportType == ReportWizardReportType.RdlDashboard);

        public bool IncludeGroupHeader
        {
            get
            {
                return _includeGroupHeader;
            }

            set
            {
                SetProperty(() => IncludeGroupHeader, ref _includeGroupHeader, value);
                if (!_includeGroupHeader)
                {
                    RepeatGroupHeader = false;
                    IsExpandCollapse = false;
                }
            }
        }

        public bool IncludeGroupFooter
        {
            get
            {
                return _includeGroupFooter;
            }

            set
            {
                SetProperty(() => IncludeGroupFooter, ref _includeGroupFooter, value);
                if (!_includeGroupFooter)
                    RepeatGroupFooter = false;
            }
        }

        public bool RepeatGroupHeader
        {
            get
            {
                return _repeatGroupHeader;
            }

            set
            {
                SetProperty(() => RepeatGroupHeader, ref _repeatGroupHeader, value);
            }
        }

        public bool RepeatGroupFooter
        {
            get
            {
                return _repeatGroupFooter;
            }

            set
            {
                SetProperty(() => RepeatGroupFooter, ref _repeatGroupFooter, value);
            }
        }
    }
}
