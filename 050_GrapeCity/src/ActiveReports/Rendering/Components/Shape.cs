using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;

namespace GrapeCity.ActiveReports.Rendering.Components
{
	using PM = GrapeCity.ActiveReports.PageReportModel;

	/// <summary>
	/// Shape report item whose accessible description is evaluated as an expression.
	/// </summary>
	internal sealed class Shape : ShapeReportItem, IAccessibleItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="Shape"/> class.
		/// </summary>
		/// <param name="program">The program that represents this shape.</param>
		/// <param name="dataScope">The the data scope of instance.</param>
		public Shape(IReportItemProgram<PM.ReportItem> program, IDataScopeInternal dataScope) : base(program, dataScope)
		{
		}

		public string AccessibleDescription
		{
			get
			{
				// Returns null when the expression evaluates to null, rather than the text "null".
				return ExpressionEvaluator.Evaluate(((PM.Shape)ReportItemDefinition).AccessibleDescription)?.ToString();
			}
		}
	}
}
