/*
 * View models for the stepped grouping step of the wizard. SteppedGroupingsViewModel owns a
 * collection of SteppedGrouping items and keeps CountGroups in step with additions and deletions
 * through the list's ListChanged event. It can also set the expand/collapse flag across the
 * groupings. Each SteppedGrouping carries total-row options and turns off page breaks for
 * dashboard reports.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class SteppedGroupingsViewModel: ActiveModel, WizardManager.IGroupingsProvider
    {
        private bool _steppedRowGroups;
        private int _countGroups;
        public GroupingCollection<SteppedGrouping> Groupings { get; }
        public IEnumerable<ISchemaField> Fields { get; }

        IEnumerable<IGroupingItem> WizardManager.IGroupingsProvider.Groupings => Groupings?.Items;

        public bool SteppedRowGroups
        {
            get => _steppedRowGroups;
            set => SetProperty(() => SteppedRowGroups, ref _steppedRowGroups, value);
        }

        public int CountGroups
        {
            get => _countGroups;
            set => SetProperty(() => CountGroups, ref _countGroups, value);
        }
        
        private void ListChangedListChanged(object sender, ListChangedEventArgs e)
        {
            // Only additions and deletions change the count. Other change types, such as moves or
            // item edits, leave it as it is.
            switch (e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    CountGroups++;
                    break;
                case ListChangedType.ItemDeleted:
                    CountGroups--;
                    break;
            }
        }

        public SteppedGroupingsViewModel(IEnumerable<ISchemaField> selectedFields, ReportWizardReportType reportType)
        {
            Fields = selectedFields;
            SteppedRowGroups = false;
            Groupings = new GroupingCollection<SteppedGrouping>(
                () => new SteppedGrouping(selectedFields, reportType));
            // The handler is attached after the collection is built, so any items present at
            // construction are not counted.
            Groupings.Items.ListChanged += ListChangedListChanged;
        }

        internal void SetExpandCollapse(bool state)
        {
            if (Groupings?.Items == null)
                return;
            // The loop stops at Count - 1, so the last grouping keeps its current value. With
            // three groupings, only the first two are set.
            for (int i = 0; i < Groupings.Items.Count - 1; i++)
            {
                Groupings.Items.ElementAt(i).IsExpandCollapse = state;
            }
        }
    }

    internal class SteppedGrouping : GroupingViewModel
    {
        private bool _includeTotalRow;
        private bool _displayTotalRowFirst;
        private ReportWizardReportType _reportType;

        public SteppedGrouping(IEnumerable<ISchemaField> selectedFields, ReportWizardReportType reportType) : base(selectedFields)
        {
            _reportType = reportType;
            // Both flags start true. They go through the setters, so the IncludeTotalRow cascade
            // runs with true and changes nothing.
            IncludeTotalRow = true;
            DisplayTotalRowFirst = true;
            // Replaces the base constructor's true with false for dashboard reports. _reportType
            // must already be set, because IsPageSettingsAllowed reads it.
            StartEachGroupOnNewPage = IsPageSettingsAllowed;
        }

        public bool IsPageSettingsAllowed => _reportType != ReportWizardReportType.RdlDashboard;

        public bool IncludeTotalRow
        {
            get => _includeTotalRow;
            set
            {
                SetProperty(() => IncludeTotalRow, ref _includeTotalRow, value);
                // Turning the total row off also clears DisplayTotalRowFirst. Turning it back on
                // does not restore that flag.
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
