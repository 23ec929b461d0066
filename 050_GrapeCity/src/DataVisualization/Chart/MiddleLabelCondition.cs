using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
#if Code_Analysis
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
#endif
	public class MiddleLabelCondition : ICondition
	{
		private readonly _RadialBarDataLabelViewEx _label;

		public MiddleLabelCondition(_RadialBarDataLabelViewEx label)
		{
			this._label = label;
		}

		public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
		{
			var posInfo = validateInformation.posInfo;
			var pieCenter = validateInformation.pieCenter;
			IPoint posCenter;

			if (target.needConnectingLines())
			{
				posCenter = posInfo.connectionPoint;
			}
			else
			{
				posCenter = posInfo.rotatedRectangle.center;
			}

			if ((Math.sin(LayoutHelper.__getAngleByPoints(posCenter, pieCenter) - this._label._getAngleForCheckOrder(pieCenter)) > 0) != (Math.sin(target.angle() - this._label.angle()) > 0))
			{
				return false;
			}

			return !this._label._intersectsWithRotatedRectangleAndLines(posInfo.rotatedRectangle, posInfo.linePoints, target.connectingLineWidth());
		}
	}
}
