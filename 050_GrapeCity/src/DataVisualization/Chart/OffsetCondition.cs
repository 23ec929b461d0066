namespace GrapeCity.DataVisualization.Chart
{
#if Code_Analysis
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling"), System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
#endif
	public class OffsetCondition : ICondition
	{
		public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
		{
			return !target._isIntersectWithPiePieces(validateInformation.pieCenter, validateInformation.posInfo.rotatedRectangle, target.offset());
		}
	}
}
