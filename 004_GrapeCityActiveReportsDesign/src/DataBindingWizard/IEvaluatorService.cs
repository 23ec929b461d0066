/*
 * Declares a factory that builds an expression evaluator service from a sequence of wizard
 * parameter view models.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard
{
	internal interface IEvaluatorService
	{
		IExpressionEvaluatorService GetExpressionEvaluatorService(IEnumerable<ParameterViewModel> parameters);
	}
}
