/*
 * Turns a sequence of data-region types into a list of option view models, one per type in input
 * order, and reports which type is chosen. Each option gets the shared next command and
 * ResetSelection as its callback, and that callback clears Selected on every other option in the
 * list. The AI-based option is enabled only when a data-region builder can be loaded, and it also
 * carries a credentials hint link; every other option is always enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common;
using GrapeCity.Viewer.Common;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    class DataRegionSelectionModel : GrapeCity.Viewer.Common.Model.ActiveModel
    {
        private List<DataRegionOption> _buttonsVM;

        /// <summary>
        /// reportTypes must not be null; nextCommand may be null, because the one-argument
        /// constructor passes default.
        /// </summary>
        public DataRegionSelectionModel(IEnumerable<DataRegionType> reportTypes, IAsyncCommand nextCommand)
        {
            if (reportTypes is null) throw new ArgumentNullException(nameof(reportTypes));

            var isAIDataRegionsEnabled = IsAIDataRegionsEnabled();

            SetButtons(reportTypes
                        , nextCommand
                        , isAIDataRegionsEnabled);
        }

        /// <summary>
        /// Any exception while loading the builder counts as unavailable, so a failing load
        /// disables the AI option instead of breaking construction.
        /// </summary>
        private bool IsAIDataRegionsEnabled()
        {
            try
            {
                return DataRegionBuilderService.LoadDataRegionBuilder() is not null;
            }
            catch { return false; }
        }

        public DataRegionSelectionModel(IEnumerable<DataRegionType> reportTypes)
            :this(reportTypes, default)
        {
        }

        private void SetButtons(IEnumerable<DataRegionType> reportTypes, IDelegateCommand nextComand, bool isAIDataRegionsEnabled)
        {
            _buttonsVM = new List<DataRegionOption>();
            foreach (DataRegionType type in reportTypes)
            {
                var vm = new DataRegionOption(
                                    type is DataRegionType.AIBased 
                                    ? new DataRegionOption2(type, isAIDataRegionsEnabled, new HintLink(DataBindingWizardResources.SetCredentialsHint,
                                                                            DataBindingWizardResources.AIDataRegionsCredentialsHintLink,
                                                                            DataBindingWizardResources.AIDataRegionsCredentialsHintLinkText))
                                    : new DataRegionOption2(type, true),
                                    ResetSelection,
                                    nextComand);

                // Table starts selected. If the input has no Table, nothing is preselected and
                // DataRegionType still falls back to Table.
                if (type == DataRegionType.Table)
                {
                    vm.Selected = true;
                }

                _buttonsVM.Add(vm);
            }
        }

        private void ResetSelection(DataRegionOption current)
        {
            foreach (var button in _buttonsVM)
            {
                if (button == current)
                    continue;

                if(!button.Selected)
                    continue;

                button.Selected = false;
            }
        }

        public List<DataRegionOption> ButtonsVM => _buttonsVM;

        /// <summary>
        /// Uses the first option whose Selected is true, or Table when none is selected.
        /// </summary>
        public DataRegionType DataRegionType => _buttonsVM.FirstOrDefault(vm => vm.Selected)?.DataRegionType ?? DataRegionType.Table;
    }
}
