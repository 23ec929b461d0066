using System.Linq;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.RenderComponent;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI
{
	/// <summary>
	/// Represents the axis collection.
	/// </summary>
	class AxisCollection : ItemCollection<IAxis>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="AxisCollection"/> class.
		/// </summary>
		/// <param name="chart">The chart.</param>
		/// <param name="axes">The axes.</param>
		/// <param name="evaluator">The evaluator.</param>
		public AxisCollection(Chart chart, Collection<Axis> axes, IExpressionEvaluatorService evaluator) : base(axes.Select(x => (IAxis)new AxisComponent(chart, x, evaluator)).ToList())
		{
		}
	}
}
