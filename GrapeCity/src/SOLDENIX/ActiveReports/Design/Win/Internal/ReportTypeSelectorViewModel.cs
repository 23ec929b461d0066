using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// Represents the base view model for the report type selector dialog.
    /// </summary>
    internal class ReportTypeSelectorViewModel : ActiveModel
    {
        /// <summary>
        /// Gets the list of view models for report type buttons visible in the dialog.
        /// </summary>
        public List<ReportTypeButtonViewModel> ButtonsVM { get => _buttonsVM; }
        private List<ReportTypeButtonViewModel> _buttonsVM;

        /// <summary>
        /// Gets the selected report type. 
        /// </summary>
        /// <returns>Selected report type or default type <see cref="ReportTypes.RdlMultiSection"/>.</returns>
        public ReportTypes ReportType
        {
            get
            {
                // If no button is selected, for example when RdlMultiSection was not offered, the
                // multi-section type is returned.
                ReportTypes? type = _buttonsVM.FirstOrDefault(a => a.Selected)?.ReportType;
                return type ?? ReportTypes.RdlMultiSection;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTypeSelectorViewModel"/> class.
        /// </summary>
        /// <param name="reportTypes">The enumeration of the report types that should be selectable in the dialog.</param>
        public ReportTypeSelectorViewModel(IEnumerable<ReportTypes> reportTypes)
        {
            if (reportTypes is null)
            {
                throw new System.ArgumentNullException(nameof(reportTypes));
            }
            SetButtons(reportTypes); //Set display of available buttons
        }

        /// <summary>
        /// Set dialog buttons
        /// </summary>
        private void SetButtons(IEnumerable<ReportTypes> reportTypes)
        {
            _buttonsVM = new List<ReportTypeButtonViewModel>();
            // Buttons are shown in the order given; RdlMultiSection starts selected when it is
            // among them.
            foreach (var type in reportTypes)
            {
                // Each button gets ResetSelection so selecting it clears the others and only one
                // stays selected.
                var button = new ReportTypeButtonViewModel(type, ResetSelection);
                if (type == ReportTypes.RdlMultiSection)
                {
                    button.Selected = true;
                }
                _buttonsVM.Add(button);
            }
        }

        /// <summary>
        /// Cancel selection of all buttons, except current <paramref name="model"/>.
        /// </summary>
        /// <param name="model">ReportTypeButtonModel.</param>
        private void ResetSelection(ReportTypeButtonViewModel model)
        {
            foreach (var button in _buttonsVM)
            {
                // Only buttons that are currently selected are changed, so no needless change
                // notifications are raised.
                if (button != model)
                {
                    if (button.Selected)
                    {
                        button.Selected = false;
                    }
                }
            }
        }
    }
}
