/*
 * Holds the new-report dialog's buttons and reports the chosen report type. One button view model
 * is built per option, with RdlMultiSection preselected, and each button clears the others through
 * ResetSelection before selecting itself. When no button is selected, ReportType falls back to
 * RdlMultiSection.
 */
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Viewer.Common.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class NewReportViewModel
        : ActiveModel
    {
        private List<NewReportButtonViewModel> _buttonsVM;
        private NewReportButtonViewModel _selecting;
        public List<NewReportButtonViewModel> ButtonsVM => _buttonsVM;

        /// <summary>
        /// Example: while ResetSelection raises the change for a Page button, _selecting is that
        /// button, so Page is reported even though its Selected flag is still false.
        /// </summary>
        public ReportWizardReportType ReportType
            => (_selecting ?? _buttonsVM.FirstOrDefault(vm => vm.Selected))?.ReportType
               ?? ReportWizardReportType.RdlMultiSection;

        public NewReportViewModel(IEnumerable<ReportWizardOption> reportOptions)
        {
            if (reportOptions == null)
                throw new ArgumentNullException(nameof(reportOptions));
            SetButtons(reportOptions);
        }

        private void SetButtons(IEnumerable<ReportWizardOption> reportOptions)
        {
            _buttonsVM = new List<NewReportButtonViewModel>();
            foreach (var option in reportOptions)
            {
                var reportButtonViewModel =
                    new NewReportButtonViewModel(option, ResetSelection);
                // Every RdlMultiSection option starts selected, so duplicate options of that type
                // would all begin selected.
                if (option.ReportType == ReportWizardReportType.RdlMultiSection)
                    reportButtonViewModel.Selected = true;
                _buttonsVM.Add(reportButtonViewModel);
            }
        }

        /// <summary>
        /// This runs before the caller sets its own Selected, so ReportType is raised while no
        /// button may be selected. While it is raised, ReportType reports the button being selected.
        /// </summary>
        private void ResetSelection(NewReportButtonViewModel current)
        {
            foreach (var viewModel in _buttonsVM)
                if (viewModel != current && viewModel.Selected == true)
                    viewModel.Selected = false;
            _selecting = current;
            try
            {
                RaisePropertyChanged(nameof(ReportType));
            }
            finally
            {
                _selecting = null;
            }
        }
    }
}
