/*
 * Owns the row groupings, the selected fields and the IsRowsLayout switch. New groupings come from
 * a factory that passes this view model to RowGrouping2, so each one reads IsRowsLayout when it is
 * created.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class RowGroupingsViewModel: ActiveModel, WizardManager.IGroupingsProvider
    {
        private bool _isRowsLayout;

        public GroupingCollection<RowGrouping2> Groupings { get; }

        IEnumerable<IGroupingItem> WizardManager.IGroupingsProvider.Groupings => Groupings?.Items;

        public IReadOnlyCollection<ISchemaField> SelectedFields { get; }

        public bool IsRowsLayout
        {
            get => _isRowsLayout;
            set => SetProperty(() => IsRowsLayout, ref _isRowsLayout, value);
        }

        /// <summary>
        /// Acts only when leaving rows layout: each existing grouping loses its header, header
        /// repeat and expand/collapse. The IsRowsLayout setter does not call this method, and
        /// switching back restores nothing.
        /// </summary>
        public void UpdateGroupProperties(bool isRowsLayout)
        {
            if (isRowsLayout || Groupings?.Items == null)
                return;
            foreach (var grouping in Groupings.Items)
            {
                if (grouping != null)
                {
                    grouping.IncludeGroupHeader = false;
                    grouping.RepeatGroupHeader = false;
                    grouping.IsExpandCollapse = false;
                }
            }
        }

        public RowGroupingsViewModel(IReadOnlyCollection<ISchemaField> selectedFields, ReportWizardReportType reportType)
        {
            SelectedFields = selectedFields;
            // Set before the collection exists, so groupings created later start in rows layout
            // unless this is changed.
            IsRowsLayout = true;
            Groupings = new GroupingCollection<RowGrouping2>(
                () => new RowGrouping2(selectedFields, reportType,this));
        }
    }
}
