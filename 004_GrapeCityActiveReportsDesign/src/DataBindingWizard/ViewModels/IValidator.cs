/*
 * Declares a validator with a settable validation state and asynchronous query validation. It also
 * has synchronous checks for data sets, for parameters with an alert option, and for resource
 * URIs, the last one returning a boolean.
 */
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.AI.Contracts.Types.ReportFromImage;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal interface IValidator
	{
		ValidationState ValidationState { get; set; }

		Task ValidateQueryAsync(WizardManager.QueryValidationSettings settings);

		void ValidateDataSet(IDataSetViewModel dataSet);

		void ValidateParameter(IParameterViewModel parameter, bool displayAlert);

		bool ValidateResource(string uri);
	}
}
