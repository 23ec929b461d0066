/*
 * Owns the table grouping step: the IsRowsLayout flag and the collection of groups. The
 * collection's factory passes this object, so each new group reads the layout flag at the moment
 * it is created. UpdateGroupProperties pushes a switch away from rows layout onto groups that
 * already exist.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping
{
    internal class TableGroupingsViewModel : ActiveModel, WizardManager.IStepWithGroupings
    {
        private bool _isRowsLayout;

        public GroupingsViewModel<TableGroupingViewModel> Groupings { get; }
        IEnumerable<IGroupingViewModel> WizardManager.IStepWithGroupings.Groupings => Groupings?.Items;
        public IReadOnlyCollection<ISchemaField> SelectedFields { get; }

        public bool IsRowsLayout
        {
            get
            {
                return _isRowsLayout;
            }

            set
            {
                SetProperty(() => IsRowsLayout, ref _isRowsLayout, value);
            }
        }

        public void UpdateGroupProperties(bool isRowsLayout)
        {
            // Returning to rows layout changes nothing, so header options cleared earlier stay
            // off. Null entries are skipped below.
            if (isRowsLayout || Groupings?.Items == null)
                return;

            foreach (var item in Groupings.Items)
            {
                if (item == null)
                    continue;

                // Clearing IncludeGroupHeader already clears the next two through its setter; they
                // are also set explicitly.
                item.IncludeGroupHeader = false;
                item.RepeatGroupHeader = false;
                item.IsExpandCollapse = false;
            }
        }

        public TableGroupingsViewModel(IReadOnlyCollection<ISchemaField> selectedFields, ReportWizardReportType reportType)
        {
            SelectedFields = selectedFields;
            IsRowsLayout = true;
            Groupings = new GroupingsViewModel<TableGroupingViewModel>(() => new TableGroupingViewModel(selectedFields, reportType, this));
        }
    }
}
