using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
#if Code_Analysis
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
#endif
	public class GroupBoundCondition : ICondition
	{
		private readonly IPoint _referPoint;
		private readonly double _angleStep;

		public GroupBoundCondition(IPoint referPoint, double angleStep)
		{
			if (referPoint == null)
			{
				throw new AssertError(ErrorCode.UnexpectedNullValue);
			}
			if (angleStep <= 0)
			{
				throw new AssertError(ErrorCode.UnexpectedNegativeValue, angleStep);
			}
			this._referPoint = referPoint;
			this._angleStep = angleStep;
		}

		public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
		{
			var targetStart = target._startPoint;
			var validPoint = this._referPoint;

			var clockwise = validateInformation.clockwise;

			double posAngle;
			if (validPoint.x == targetStart.x && validPoint.y == targetStart.y)
			{
				var targetAngle = target.angle();
				var halfRange = validateInformation.layoutOption.angleRange / 2;
				posAngle = clockwise ? targetAngle - halfRange : targetAngle + halfRange;
			}
			else
			{
				posAngle = LayoutHelper.__getAngleByPoints(this._referPoint, targetStart);
			}

			if (clockwise)
			{
				posAngle += this._angleStep;
			}
			else
			{
				posAngle -= this._angleStep;
			}

			var sinValue = Math.sin(validateInformation.posInfo.angle - posAngle);
			if (sinValue == 0)
			{
				return false;
			}

			return clockwise == sinValue > 0;
		}
	}
}
