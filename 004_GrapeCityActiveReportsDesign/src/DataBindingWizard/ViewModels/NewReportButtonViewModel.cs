/*
 * Backs one button in the new-report dialog. The report type given at construction selects the
 * button's caption, description and image from the wizard resources. The Select command calls the
 * owner's reset callback, marks this button selected, then asks Next to re-check whether it can
 * run. Select can run only while the button is enabled, and Next is assigned from outside after
 * construction.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
    internal class NewReportButtonViewModel
		: ActiveModel
	{
        /// <summary>
        /// Runs once, before any instance or static member of this class is used, so the resource
        /// lookups in the properties below happen after EmbeddedResourceManager.InjectTo has been
        /// called for DataBindingWizardResources.
        /// </summary>
        static NewReportButtonViewModel()
        {
            EmbeddedResourceManager.InjectTo(typeof(DataBindingWizardResources));
        }

        /// <summary>
        /// Handles the six report types by name and throws for any other value. Description and
        /// Image use the same six cases and throw the same way.
        /// </summary>
        public string Caption
        {
            get
            {
                switch (ReportType)
                {
                    case ReportWizardReportType.RdlMultiSection:
                        return DataBindingWizardResources.NewReportDialogRdlMultiSectionButtonCaption;
                    case ReportWizardReportType.RdlDashboard:
                        return DataBindingWizardResources.NewReportDialogRdlDashboardButtonCaption;
                    case ReportWizardReportType.Page:
                        return DataBindingWizardResources.NewReportDialogPageButtonCaption;
                    case ReportWizardReportType.Section:
                        return DataBindingWizardResources.NewReportDialogSectionButtonCaption;
                    case ReportWizardReportType.SampleReport:
                        return DataBindingWizardResources.SampleReportTitle;
                    case ReportWizardReportType.ReportFromImage:
                        return DataBindingWizardResources.ReportFromImageTitle;
                    default:
                        throw new AggregateException("ReportType");
                }
            }
        }

        public string Description
        {
            get
            {
                switch (ReportType)
                {
                    case ReportWizardReportType.RdlMultiSection:
                        return DataBindingWizardResources.NewReportDialogRdlMultiSectionButtonDescription;
                    case ReportWizardReportType.RdlDashboard:
                        return DataBindingWizardResources.NewReportDialogRdlDashboardButtonDescription;
                    case ReportWizardReportType.Page:
                        return DataBindingWizardResources.NewReportDialogPageButtonDescription;
                    case ReportWizardReportType.Section:
                        return DataBindingWizardResources.NewReportDialogSectionButtonDescription;
                    case ReportWizardReportType.SampleReport:
                        return DataBindingWizardResources.SampleReportDescription;
                    case ReportWizardReportType.ReportFromImage:
                        return DataBindingWizardResources.ReportFromImageDescription;
                    default:
                        throw new AggregateException("ReportType");
                }
            }
        }

        public Image Image
        {
            get
            {
                switch (ReportType)
                {
                    case ReportWizardReportType.RdlMultiSection:
                        return DataBindingWizardResources.RdlMultiSectionReport;
                    case ReportWizardReportType.RdlDashboard:
                        return DataBindingWizardResources.RdlDashboardReport;
                    case ReportWizardReportType.Page:
                        return DataBindingWizardResources.PageReport;
                    case ReportWizardReportType.Section:
                        return DataBindingWizardResources.SectionReport;
                    case ReportWizardReportType.SampleReport:
                        return DataBindingWizardResources.SampleReport;
                    case ReportWizardReportType.ReportFromImage:
                        return DataBindingWizardResources.ReportFromImage;
                    default:
                        throw new AggregateException("ReportType");
                }
            }
        }

        /// <summary>
        /// Fixed at construction; Caption, Description and Image are recomputed from it on every
        /// read.
        /// </summary>
        public ReportWizardReportType ReportType { get; }

        private bool _selected;

        public bool Selected
        {
            get => _selected;
            // Written through SetProperty instead of directly to the field, so the base model
            // handles the change.
            set => SetProperty(ref _selected, value);
        }

        public bool Enabled { get; }
        public WizardButtonHint? Hint { get; }

        public IDelegateCommand Select { get; private set; }
        /// <summary>
        /// Has a public setter because the owner supplies it. It must be assigned before Select
        /// runs, since the Select action calls Next.RaiseCanExecuteChanged.
        /// </summary>
        public IDelegateCommand Next { get; set; }

        private readonly Action<NewReportButtonViewModel> _resetSelection;

        public NewReportButtonViewModel(ReportWizardOption option, Action<NewReportButtonViewModel> resetSelection)
        {
            _resetSelection = resetSelection;
            ReportType = option.ReportType;
            Enabled = option.Enabled;
            Hint = option.Hint;
            InitCommand();
        }

        private void InitCommand()
        {
            // The reset callback runs while this button is still unselected, so the owner can
            // clear the others first. Enabled is read on each CanExecute check, but it never
            // changes after construction.
            Select = new DelegateCommand(
                () =>
                {
                    _resetSelection.Invoke(this);
                    Selected = true;
                    Next.RaiseCanExecuteChanged();
                },
                () => Enabled);
        }
	}
}
