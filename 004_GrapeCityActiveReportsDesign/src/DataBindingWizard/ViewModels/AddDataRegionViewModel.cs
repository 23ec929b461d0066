/*
 * Builds the wizard's data-region choice buttons and tracks which one is chosen. The constructor
 * first checks whether the AI region builder loads, then makes one button per supplied type. The
 * AI-based button is enabled only when that load succeeded, and it carries a credentials hint.
 * Each button gets ResetSelection as a callback that clears the other buttons. DataRegionType
 * reports the first selected button, or Table when none is selected.
 */
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using static GrapeCity.ActiveReports.Resources;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.AIBasedBuilders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class AddDataRegionViewModel : ActiveModel
    {
        public AddDataRegionViewModel(IEnumerable<DataRegionType> reportTypes, GrapeCity.ActiveReports.Viewer.Common.IAsyncCommand nextCommand)
        {
            if (reportTypes == null)
                throw new ArgumentNullException(nameof(reportTypes));

            SetButtons(reportTypes, nextCommand, IsAIDataRegionsEnabled());
        }

        private bool IsAIDataRegionsEnabled()
        {
            try
            {
                // Any exception while loading counts as "not available", so building the view
                // model does not fail when the AI builder cannot load.
                return AiDataRegionsBuilder.LoadDataRegionBuilder() != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Buttons built this way get a null next command.
        /// </summary>
        public AddDataRegionViewModel(IEnumerable<DataRegionType> reportTypes) : this(reportTypes, null)
        { }

        private void SetButtons(IEnumerable<DataRegionType> reportTypes, IDelegateCommand nextComand, bool isAIDataRegionsEnabled)
        {
            _buttonsVM = new List<SelectDataRegionButtonViewModel>();

            foreach (var type in reportTypes)
            {
                bool isAIButton = type == DataRegionType.AIBased;
                // Only the AI-based option can be disabled. Every other type is always enabled.
                var wizardOption = isAIButton ? new DataRegionWizardOption(type, isAIDataRegionsEnabled, new WizardButtonHint(DataBindingWizardResources.SetCredentialsHint, DataBindingWizardResources.AIDataRegionsCredentialsHintLink, DataBindingWizardResources.AIDataRegionsCredentialsHintLinkText))
                                                 : new DataRegionWizardOption(type, true);
                var button = new SelectDataRegionButtonViewModel(wizardOption, ResetSelection, nextComand);

                // Table starts out selected. If the supplied types contain no Table, no button is
                // selected at first.
                if (type == DataRegionType.Table)
                    button.Selected = true;
                _buttonsVM.Add(button);
            }
        }

        private void ResetSelection(SelectDataRegionButtonViewModel current)
        {
            // The button passed in keeps its state, and every other selected button is cleared.
            foreach (var button in _buttonsVM)
                if (button != current && button.Selected)
                    button.Selected = false;
        }

        private List<SelectDataRegionButtonViewModel> _buttonsVM;
        public List<SelectDataRegionButtonViewModel> ButtonsVM { get => _buttonsVM; }
        public DataRegionType DataRegionType
        {
            get
            {
                // If nothing is selected, for example when the list has no Table entry, this still
                // returns Table.
                return _buttonsVM.FirstOrDefault(vm => vm.Selected)?.DataRegionType ?? DataRegionType.Table;
            }
        }
    }
}
