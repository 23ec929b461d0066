/*
 * Chooses and runs the report loader that matches the wizard model's report type. Load does
 * nothing for a null designer; otherwise it builds a new loader and hands the designer to it.
 * Section reports pair a section builder with the designer's data wizard step. The page-style
 * types pair a page builder with an empty action. Sample reports use the sample provider, and only
 * the wizard loaders get the report callback.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ReportLoaderSelector : ReportLoaderBase
	{
		private ISampleReportsProvider sampleReportsProvider;
		private Action<Report, DataSourceWizardModel, IServiceProvider> reportCallback;

		public ReportLoaderSelector(ISampleReportsProvider sampleReportsProvider, DataSourceWizardModel wizardModel, Action<Report, DataSourceWizardModel, IServiceProvider> reportCallback) : base(wizardModel)
		{
			this.sampleReportsProvider = sampleReportsProvider;
			this.reportCallback = reportCallback;
		}

		/// <summary>
		/// ReportType is read on each Load call, not in the constructor, so a type changed after
		/// construction still picks the matching loader.
		/// </summary>
		private ReportLoaderBase GetReportLoader(Designer designer)
		{
			switch (WizardModel.ReportType)
			{
				case ReportWizardReportType.Section:
					return new WizardReportLoader(new SectionReportBuilder(), WizardModel, designer.RunDataWizard, reportCallback);
				case ReportWizardReportType.Page:
				case ReportWizardReportType.RdlMultiSection:
				case ReportWizardReportType.RdlDashboard:
					return new WizardReportLoader(new PageReportBuilder(), WizardModel, () => { }, reportCallback);
				case ReportWizardReportType.SampleReport:
					return new SampleReportLoader(WizardModel.SampleReport, sampleReportsProvider, WizardModel);
				default:
					throw new ArgumentException(nameof(WizardModel.ReportType));
			}
		}

		internal override void Load(Designer designer)
		{
			if (designer == null)
				return;

			GetReportLoader(designer).Load(designer);
		}
	}
}
