/*
 * Turns off Y-axis labels and moves the Y axis to the far position. The context is returned
 * unchanged when it, or its Y axis, is null.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;

namespace GrapeCity.ActiveReports.Design.AI.Reporting.Charts
{
	internal sealed class AxisYLabelsHider : IModelFactory
	{
		private ChartBuildContext _template;

		public AxisYLabelsHider(ChartBuildContext template)
		{
			_template = template;
		}

		public ChartBuildContext Build()
		{
			if (_template?.AxisY == null)
			{
				return _template;
			}

			_template.AxisY.Labels = false;
			_template.AxisY.Position = AxisPosition.Far;
			return _template;
		}
	}
}
