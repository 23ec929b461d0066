using GrapeCity.ActiveReports.Extensibility.Layout;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	/// <summary>
	/// Written from its caller (ExcelExport): the evaluation message of the laid out report and where it goes.
	/// </summary>
	internal sealed class EvaluationSettings
	{
		public string EvaluationMessage { get; set; }

		public EvalPosition EvaluationPosition { get; set; }
	}
}
