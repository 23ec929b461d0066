/*
 * Declares the read-only services a data wizard relies on. These are a general service provider,
 * the wizard manager, report colors, expression evaluation, the data region descriptor cache and
 * name creation.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Builders.Common;
using GrapeCity.ActiveReports.Design.DataBindingWizard.Services.Caches;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal interface IDataWizardService
	{
		IServiceProvider ServiceProvider { get; }

		IWizardManager WizardManager { get; }

		IReportColorsProvider ReportColorsProvider { get; }

		IEvaluatorService EvaluatorService { get; }

		IAIDataRegionsCache AIDataRegionsCache { get; }

		IReportWizardNameCreationService NameCreationService { get; }
	}
}
