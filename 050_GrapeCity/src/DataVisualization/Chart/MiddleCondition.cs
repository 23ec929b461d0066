using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
#if Code_Analysis
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
#endif
	public class MiddleCondition : ICondition
	{
		private readonly double _angle;

		public MiddleCondition(double angle)
		{
			this._angle = angle;
		}

		public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
		{
			IPoint posCenter;
			if (target.needConnectingLines())
			{
				posCenter = validateInformation.posInfo.connectionPoint;
			}
			else
			{
				posCenter = validateInformation.posInfo.rotatedRectangle.center;
			}

			return (Math.sin(LayoutHelper.__getAngleByPoints(posCenter, validateInformation.pieCenter) - this._angle) > 0) == (Math.sin(target.angle() - this._angle) > 0);
		}
	}
}
