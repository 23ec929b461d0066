using System;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	/// <summary>
	/// Represents a <see cref="T:GrapeCity.ActiveReports.PageReportModel.ReportItem" /> that is <see cref="T:GrapeCity.ActiveReports.PageReportModel.CheckBox" /> rendering program
	/// </summary>
	/// <seealso cref="T:GrapeCity.ActiveReports.Rendering.Components.ReportItemProgram`1" />
	internal sealed class CheckBoxProgram : TextItemProgram<CheckBox>
	{
		/// <summary>
		/// Gets the checked expression
		/// </summary>
		public readonly EvalFunc<bool?> Checked;

		public CheckBoxProgram(IProgramLocalizationServices services, CheckBox item, Content dataContent)
			: base(services, item, dataContent)
		{
			// Converts the result to a nullable bool, so the checked state can be absent as well
			// as true or false.
			Checked = CompileExpression<bool?>(base.Definition.Checked, new Func<object, bool?>(ValueConverter.ConvertToNullableBool));
		}
	}
}
