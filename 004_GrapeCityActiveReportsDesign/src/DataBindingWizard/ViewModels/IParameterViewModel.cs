/*
 * Declares an editable report parameter with a name, testing value, data type and input source.
 * Its validity flag is read-only.
 */
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels
{
	internal interface IParameterViewModel
	{
		string Name { get; set; }
		string TestingValue { get; set; }
		ReportParameterDataType DataType { get; set; }
		InputSource InputSource { get; set; }
		bool IsValid { get; }
	}
}
