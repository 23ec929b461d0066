using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
#if Code_Analysis
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
#endif
	public class PushGroupItemsCondition : ICondition
	{
		private readonly List<_RadialBarDataLabelViewEx> _checkLabels;

		public PushGroupItemsCondition(List<_RadialBarDataLabelViewEx> checkLabels)
		{
			this._checkLabels = checkLabels;
		}

		public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
		{
			var checkLabels = this._checkLabels;
			var validateResult = validateInformation.posInfo;
			var pieCenter = validateInformation.pieCenter;

			if (target._isInOrder(validateResult, checkLabels, pieCenter, validateInformation.clockwise))
			{
				return !target.intersectWith(validateResult, checkLabels);
			}

			return false;
		}
	}
}
