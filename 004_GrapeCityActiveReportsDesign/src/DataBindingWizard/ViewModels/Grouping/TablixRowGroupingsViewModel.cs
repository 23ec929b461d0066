/*
 * Backs the wizard step that edits the list of tablix row groupings. The constructor creates a
 * GroupingsViewModel whose factory builds each new TablixRowGroupingViewModel with the same
 * selected fields and report type, then subscribes to the list's ListChanged event. The handler
 * keeps CountGroups in step with additions and deletions. SetExpandCollapse pushes one
 * expand/collapse value to every grouping except the last.
 */
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Columns;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using static GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.WizardManager;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping
{
    internal class TablixRowGroupingsViewModel: ActiveModel, IStepWithGroupings
    {
        private bool _steppedRowGroups;
        /// <summary>
        /// Starts at zero. Only ItemAdded and ItemDeleted events move it, so items present before
        /// the subscription are not counted, and resets or moves leave it unchanged.
        /// </summary>
        private int _countGroups;

        public GroupingsViewModel<TablixRowGroupingViewModel> Groupings{ get; }

        public IEnumerable<ISchemaField> Fields{ get; }

        /// <summary>
        /// Exposes the items as IGroupingViewModel, or null when Groupings is null.
        /// </summary>
        IEnumerable<IGroupingViewModel> IStepWithGroupings.Groupings => Groupings?.Items;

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
            // Other change kinds, such as Reset or ItemChanged, fall through without touching the
            // count.
            switch(e.ListChangedType)
            {
                case ListChangedType.ItemAdded:
                    CountGroups++;
                    break;
                case ListChangedType.ItemDeleted:
                    CountGroups--;
                    break;
            }
        }
        public TablixRowGroupingsViewModel(IEnumerable<ISchemaField> selectedFields, ReportWizardReportType reportType)
        {
            Fields = selectedFields;
            SteppedRowGroups = false;
            Groupings=new GroupingsViewModel<TablixRowGroupingViewModel>(()=>new TablixRowGroupingViewModel(selectedFields, reportType));
            // This must follow the assignment above, because Groupings.Items has to exist before
            // it can be subscribed to.
            Groupings.Items.ListChanged+= ListChangedListChanged;
        }

        /// <summary>
        /// Sets expand / collapse state on all Tablix groupings except for the last (details) row.
        /// </summary>
        internal void SetExpandCollapse(bool state)
        {
            if(Groupings?.Items == null)
            {
                return;
            }
            // -1 is for not include details row setting
            for(int i = 0; i < Groupings.Items.Count - 1; i++)
            {
                // With 3 items, indices 0 and 1 get the state and index 2 is left alone. With 0 or
                // 1 items the loop body never runs.
                Groupings.Items.ElementAt(i).IsExpandCollapse = state;
            }
        }
    }
}
