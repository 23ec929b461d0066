using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.ReportsCore.Configuration;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using ResourcesRpt = GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Advanced.Win.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    /// <summary>
    /// View model for a single report type button.
    /// </summary>
    internal class ReportTypeButtonViewModel : ActiveModel
    {
        /// <summary>
        /// Gets the caption of the report type button.
        /// </summary>
        public string Caption
        {
            get
            {
                switch (ReportType)
                {
                    case ReportTypes.Rdl:
                    // Rdl shares the multi-section caption, description and image.
                    case ReportTypes.RdlMultiSection:
                        return GrapeCity.ActiveReports.Advanced.Win.Resources.FlatDesignerResources.NewReportDialogRdlMultiSectionButtonCaption;
                    case ReportTypes.RdlDashboard:
                        return GrapeCity.ActiveReports.Advanced.Win.Resources.FlatDesignerResources.NewReportDialogRdlDashboardButtonCaption;
                    case ReportTypes.Page:
                        return GrapeCity.ActiveReports.Advanced.Win.Resources.FlatDesignerResources.NewReportDialogPageButtonCaption;
                    case ReportTypes.Section:
                        return GrapeCity.ActiveReports.Advanced.Win.Resources.FlatDesignerResources.NewReportDialogSectionButtonCaption;
                    default:
                        // A report type without a case throws when the caption is read; the same
                        // holds for Description and Image.
                        throw new AggregateException(nameof(ReportType));
                }
            }
        }

        /// <summary>
        /// Gets the description of the report type button.
        /// </summary>
        public string Description
        {
            get
            {
                switch (ReportType)
                {
                    case ReportTypes.Rdl:
                    case ReportTypes.RdlMultiSection:
                        return GrapeCity.ActiveReports.Advanced.Win.Resources.FlatDesignerResources.NewReportDialogRdlMultiSectionButtonDescription;
                    case ReportTypes.RdlDashboard:
                        return GrapeCity.ActiveReports.Advanced.Win.Resources.FlatDesignerResources.NewReportDialogRdlDashboardButtonDescription;
                    case ReportTypes.Page:
                        return GrapeCity.ActiveReports.Advanced.Win.Resources.FlatDesignerResources.NewReportDialogPageButtonDescription;
                    case ReportTypes.Section:
                        return GrapeCity.ActiveReports.Advanced.Win.Resources.FlatDesignerResources.NewReportDialogSectionButtonDescription;
                    default:
                        throw new AggregateException(nameof(ReportType));
                }
            }
        }

        /// <summary>
        /// Gets the image of the report type button.
        /// </summary>
        public Image Image
        {
            get
            {
                switch (ReportType)
                {
                    case ReportTypes.Rdl:
                    case ReportTypes.RdlMultiSection:
                        return DataBindingWizardResources.RdlMultiSectionReport;
                    case ReportTypes.RdlDashboard:
                        return DataBindingWizardResources.RdlDashboardReport;
                    case ReportTypes.Page:
                        return DataBindingWizardResources.PageReport;
                    case ReportTypes.Section:
                        return DataBindingWizardResources.SectionReport;
                    default:
                        throw new AggregateException(nameof(ReportType));
                }
            }
        }

        /// <summary>
        /// Gets the type of the report.
        /// </summary>
        public ReportTypes ReportType { get; }

        /// <summary>
        /// Indicates whether this report type button should be shown as selected.
        /// </summary>
        public bool Selected
        {
            get
            {
                return _selected;
            }

            set
            {
                SetProperty(() => Selected, ref _selected, value);
            }
        }

        /// <summary>
        /// Emulates click on the button to select it.
        /// </summary>
        public IDelegateCommand Select { get; private set; }

        /// <summary>
        /// Must be assigned before Select runs, because Select calls Next.RaiseCanExecuteChanged.
        /// </summary>
        public IDelegateCommand Next { get; set; }

        private bool _selected;

        private readonly Action<ReportTypeButtonViewModel> _resetSelection;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTypeButtonViewModel"/> class.
        /// </summary>
        /// <param name="reportType">The report type that is represented by the button.</param>
        /// <param name="resetSelection">Action with which all buttons selection except current <paramref name="reportType"/> are reset.</param>
        public ReportTypeButtonViewModel(ReportTypes reportType, Action<ReportTypeButtonViewModel> resetSelection)
        {
            _resetSelection = resetSelection;
            ReportType = reportType;
            InitCommand();
        }

        /// <summary>
        /// Emulates click on the button and selects it.
        /// </summary>
        private void InitCommand()
        {
            Select = new DelegateCommand(() =>
            {
                // Other buttons are cleared before this one is marked, so at most one is selected
                // at any moment.
                _resetSelection(this);
                Selected = true;
                // Refreshes the Next command because whether it can run depends on the selection.
                Next.RaiseCanExecuteChanged();
            });
        }
    }
}
