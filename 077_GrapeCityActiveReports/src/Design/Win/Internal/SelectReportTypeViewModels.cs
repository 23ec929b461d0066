/*
 * Drives the report-type picker. The group creates one button model for each report type it is
 * given. When a button's Select command runs, it asks the group to clear every other selection,
 * marks itself selected and refreshes the Next command's enabled state. The group's ReportType
 * reads back whichever button is selected. The static constructor registers embedded resources
 * once, before the first button model is used.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;
using GrapeCity.ActiveReports.Advanced.Win.Resources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class ReportTypeViewModel : ActiveModel
    {
        private readonly Action<ReportTypeViewModel> _resetSelection;
        private bool _selected;

        static ReportTypeViewModel()
        {
            // This runs once for the type, so the resource lookups in Caption, Description and
            // Image are prepared before any instance reads them.
            EmbeddedResourceManager.InjectTo(new Type[]
            {
                typeof(FlatDesignerResources),
                typeof(DataBindingWizard.DataBindingWizardResources),
                typeof(CommonSmartPanel)
            });
        }

        public ReportTypeViewModel(ReportWizardReportType reportType, Action<ReportTypeViewModel> resetSelection)
        {
            _resetSelection = resetSelection;
            ReportType = reportType;
            InitCommand();
        }

        private void InitCommand()
        {
            // Next is set from outside and is used here without a check, so it has to be assigned
            // before Select executes.
            Select = new DelegateCommand(() =>
            {
                // Clears the other buttons before this one is marked, so at most one stays
                // selected. ResetSelection skips this instance because it compares by reference.
                _resetSelection(this);
                Selected = true;
                Next.RaiseCanExecuteChanged();
            });
        }

        /// <summary>
        /// Only the five listed report types have a caption. Any other value throws when the
        /// property is read, and the same holds for Description and Image.
        /// </summary>
        public string Caption => ReportType switch
        {
            ReportWizardReportType.RdlMultiSection => FlatDesignerResources.NewReportDialogRdlMultiSectionButtonCaption,
            ReportWizardReportType.RdlDashboard => FlatDesignerResources.NewReportDialogRdlDashboardButtonCaption,
            ReportWizardReportType.Page => FlatDesignerResources.NewReportDialogPageButtonCaption,
            ReportWizardReportType.Section => FlatDesignerResources.NewReportDialogSectionButtonCaption,
            ReportWizardReportType.SampleReport => DataBindingWizard.DataBindingWizardResources.SampleReportTitle,
            _ => throw new AggregateException(nameof(ReportType))
        };

        public string Description => ReportType switch
        {
            ReportWizardReportType.RdlMultiSection => FlatDesignerResources.NewReportDialogRdlMultiSectionButtonDescription,
            ReportWizardReportType.RdlDashboard => FlatDesignerResources.NewReportDialogRdlDashboardButtonDescription,
            ReportWizardReportType.Page => FlatDesignerResources.NewReportDialogPageButtonDescription,
            ReportWizardReportType.Section => FlatDesignerResources.NewReportDialogSectionButtonDescription,
            ReportWizardReportType.SampleReport => DataBindingWizard.DataBindingWizardResources.SampleReportDescription,
            _ => throw new AggregateException(nameof(ReportType))
        };

        public Image Image => ReportType switch
        {
            ReportWizardReportType.RdlMultiSection => DataBindingWizard.DataBindingWizardResources.RdlMultiSectionReport,
            ReportWizardReportType.RdlDashboard => DataBindingWizard.DataBindingWizardResources.RdlDashboardReport,
            ReportWizardReportType.Page => DataBindingWizard.DataBindingWizardResources.PageReport,
            ReportWizardReportType.Section => DataBindingWizard.DataBindingWizardResources.SectionReport,
            ReportWizardReportType.SampleReport => DataBindingWizard.DataBindingWizardResources.SampleReport,
            _ => throw new AggregateException(nameof(ReportType))
        };

        public ReportWizardReportType ReportType { get; }

        public bool Selected
        {
            get => _selected;
            set => SetProperty(() => Selected, ref _selected, value);
        }

        public IDelegateCommand Select { get; private set; }
        public IDelegateCommand Next { get; set; }
    }

    internal class ReportTypeButtonGroup : ActiveModel
    {
        private List<ReportTypeViewModel> _buttonsVM;

        public ReportTypeButtonGroup(IEnumerable<ReportWizardReportType> reportTypes)
        {
            // A null sequence is rejected here. An empty sequence is allowed and gives a group
            // with no buttons.
            if (reportTypes == null)
            {
                throw new ArgumentNullException(nameof(reportTypes));
            }
            SetButtons(reportTypes);
        }

        private void SetButtons(IEnumerable<ReportWizardReportType> reportTypes)
        {
            _buttonsVM = new List<ReportTypeViewModel>();
            foreach (var reportType in reportTypes)
            {
                var buttonVm = new ReportTypeViewModel(reportType, ResetSelection);
                // RdlMultiSection starts out selected if it is in the list. If it is not, no
                // button starts selected.
                if (reportType == ReportWizardReportType.RdlMultiSection)
                {
                    buttonVm.Selected = true;
                }
                _buttonsVM.Add(buttonVm);
            }
        }

        /// <summary>
        /// Each other button that is selected is set to false, which keeps a single selection
        /// across the group. ReportType change notification is then raised for listeners bound to
        /// the group.
        /// </summary>
        private void ResetSelection(ReportTypeViewModel newSelectedReportTypeButtonVM)
        {
            foreach (var oldSelectedReportTypeButtonVM in _buttonsVM)
            {
                if (oldSelectedReportTypeButtonVM != newSelectedReportTypeButtonVM)
                {
                    if (oldSelectedReportTypeButtonVM.Selected)
                    {
                        oldSelectedReportTypeButtonVM.Selected = false;
                    }
                }
                else
                {
                    continue;
                }
            }
            RaisePropertyChanged(nameof(ReportType));
        }

        public List<ReportTypeViewModel> ButtonsVM => _buttonsVM;

        /// <summary>
        /// Returns the first selected button's type, and RdlMultiSection when none is selected. For
        /// example, with only Page and Section buttons and neither clicked, this still gives
        /// RdlMultiSection.
        /// </summary>
        public ReportWizardReportType ReportType => _buttonsVM.FirstOrDefault(b => b.Selected)?.ReportType ??
                                                    ReportWizardReportType.RdlMultiSection;
    }
}
