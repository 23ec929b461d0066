/*
 * View model for one report-type choice in the new-report dialog. It copies the type, enabled flag
 * and hint from a ReportOption, and derives its caption, description and image from the type
 * through resource lookups. Selection is coordinated by the owner through the callback passed in.
 * Select first lets the owner clear the other buttons, then marks this one, then asks the
 * externally assigned Next command to re-evaluate whether it can run.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Tools;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportTypeButton : ActiveModel
	{
		/// <summary>
		/// Runs once before the first instance is used, so the resources that Caption, Description
		/// and Image read are injected before any lookup.
		/// </summary>
		static ReportTypeButton()
		{
			EmbeddedResourceManager.InjectTo(typeof(DataBindingWizardResources));
		}

		private bool _selected;
		/// <summary>
		/// Supplied by the owning selector and called with this button, so the owner can deselect
		/// every other button before this one is marked.
		/// </summary>
		private readonly Action<ReportTypeButton> _resetSelection;

		public bool Enabled { get; }

		public ReportWizardReportType ReportType { get; }
		
		public HintLink? Hint { get; }

		public ReportTypeButton(ReportOption option, Action<ReportTypeButton> resetSelection)
		{
			_resetSelection = resetSelection;

			ReportType = option.ReportType;
			Enabled = option.Enabled;
			Hint = option.Hint;
			InitCommand();
		}

		private void InitCommand()
		{
			// Can-execute returns Enabled, which is fixed at construction, so a disabled option
			// can never be selected through this command. Next is dereferenced without a check, so
			// it must be assigned before Select runs.
			Select = new DelegateCommand(
				() =>
				{
					_resetSelection(this);

					Selected = true;

					Next.RaiseCanExecuteChanged();
				},
				() => Enabled
			);
		}

		/// <summary>
		/// Only the six listed report types have a caption. Any other value throws when this
		/// property is read, and Description and Image behave the same way.
		/// </summary>
		public string Caption => ReportType switch
		{
			ReportWizardReportType.RdlMultiSection => DataBindingWizardResources.NewReportDialogRdlMultiSectionButtonCaption,
			ReportWizardReportType.RdlDashboard => DataBindingWizardResources.NewReportDialogRdlDashboardButtonCaption,
			ReportWizardReportType.Page => DataBindingWizardResources.NewReportDialogPageButtonCaption,
			ReportWizardReportType.Section => DataBindingWizardResources.NewReportDialogSectionButtonCaption,
			ReportWizardReportType.SampleReport => DataBindingWizardResources.SampleReportTitle,
			ReportWizardReportType.ReportFromImage => DataBindingWizardResources.ReportFromImageTitle,
			_ => throw new AggregateException(nameof(ReportType))
		};

		public string Description => ReportType switch
		{
			ReportWizardReportType.RdlMultiSection => DataBindingWizardResources.NewReportDialogRdlMultiSectionButtonDescription,
			ReportWizardReportType.RdlDashboard => DataBindingWizardResources.NewReportDialogRdlDashboardButtonDescription,
			ReportWizardReportType.Page => DataBindingWizardResources.NewReportDialogPageButtonDescription,
			ReportWizardReportType.Section => DataBindingWizardResources.NewReportDialogSectionButtonDescription,
			ReportWizardReportType.SampleReport => DataBindingWizardResources.SampleReportDescription,
			ReportWizardReportType.ReportFromImage => DataBindingWizardResources.ReportFromImageDescription,
			_ => throw new AggregateException(nameof(ReportType))
		};

		public Image Image => ReportType switch
		{
			ReportWizardReportType.RdlMultiSection => DataBindingWizardResources.RdlMultiSectionReport,
			ReportWizardReportType.RdlDashboard => DataBindingWizardResources.RdlDashboardReport,
			ReportWizardReportType.Page => DataBindingWizardResources.PageReport,
			ReportWizardReportType.Section => DataBindingWizardResources.SectionReport,
			ReportWizardReportType.SampleReport => DataBindingWizardResources.SampleReport,
			ReportWizardReportType.ReportFromImage => DataBindingWizardResources.ReportFromImage,
			_ => throw new AggregateException(nameof(ReportType))
		};

		public bool Selected
		{
			get => _selected;
			set => SetProperty(ref _selected, value);
		}

		public IDelegateCommand Select { get; private set; }

		public IDelegateCommand Next { get; set; }
	}
}
