using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	/// <summary>
	/// Represents a component that makes up a segment of a <see cref="Line"/> in a report.
	/// </summary>
	/// <seealso cref="Rectangle"/>
	internal sealed class Line
		: ReportItemProgramBase, ILine
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Line"/> class.
		/// </summary>
		public Line(IReportItemProgram<PageReportModel.ReportItem> program, IDataScopeInternal dataScope)
			: base(program, dataScope)
		{
		}

		/// <summary>
		/// Gets the evaluated accessible description of the line.
		/// </summary>
		public string AccessibleDescription => ExpressionEvaluator.Evaluate(((PageReportModel.Line) ReportItemDefinition).AccessibleDescription)?.ToString();
	}
}
