/*
 * Declares a host that exposes data set and parameter view models as sequences.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal interface IValidationHost
	{
		IEnumerable<IDataSetViewModel> DataSets { get; }

		IEnumerable<IParameterViewModel> Parameters { get; }
	}
}
