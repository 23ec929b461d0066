/*
 * Holds one row grouping's options: group header and footer rows, whether to repeat them on each
 * page, and the inherited page-break and expand/collapse flags. Starting values depend on the
 * owning view model's IsRowsLayout and on the report type. Turning a header or footer off also
 * clears the options that depend on it.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using RowGroupingsViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.TableGroupingsViewModel;
    internal class RowGrouping2 : GroupingViewModel
    {
        private bool _includeGroupHeader;
        private bool _includeGroupFooter;
        private bool _repeatGroupHeader;
        private bool _repeatGroupFooter;
        private ReportWizardReportType _reportType; 

        public RowGrouping2(IReadOnlyCollection<ISchemaField> selectedFields, ReportWizardReportType reportType, RowGroupingsViewModel groupingsViewModel)
            : base(selectedFields)
        {
            _reportType = reportType;
            // Backing fields are written directly, so no change events fire and the setter
            // cascades do not run. For example, a dashboard report in rows layout starts with
            // header and footer on, both repeats off, no page break and expand/collapse on.
            _includeGroupFooter = true;
            _includeGroupHeader = groupingsViewModel.IsRowsLayout;
            _repeatGroupHeader = groupingsViewModel.IsRowsLayout && IsPageSettingsAllowed;
            _repeatGroupFooter = IsPageSettingsAllowed;
            StartEachGroupOnNewPage = IsPageSettingsAllowed;
            IsExpandCollapse = groupingsViewModel.IsRowsLayout;
        }

        public bool IsPageSettingsAllowed => _reportType != ReportWizardReportType.RdlDashboard;

        public bool IncludeGroupHeader
        {
            get => _includeGroupHeader;
            set
            {
                SetProperty(() => IncludeGroupHeader, ref _includeGroupHeader, value);
                // Clearing the header also clears the repeat and expand/collapse flags. Setting it
                // true again restores neither.
                if (!_includeGroupHeader)
                {
                    RepeatGroupHeader = false;
                    IsExpandCollapse = false;
                }
            }
        }

        public bool IncludeGroupFooter
        {
            get => _includeGroupFooter;
            set
            {
                SetProperty(() => IncludeGroupFooter, ref _includeGroupFooter, value);
                if (!_includeGroupFooter)
                {
                    RepeatGroupFooter = false;
                }
            }
        }

        public bool RepeatGroupHeader
        {
            get => _repeatGroupHeader;
            set => SetProperty(() => RepeatGroupHeader, ref _repeatGroupHeader, value);
        }

        public bool RepeatGroupFooter
        {
            get => _repeatGroupFooter;
            set => SetProperty(() => RepeatGroupFooter, ref _repeatGroupFooter, value);
        }
    }
}
