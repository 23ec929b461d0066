/*
 * Accepts a position when the label draws connecting lines, or else when the angle from the
 * candidate center and pie center fits the label's start-to-end angle span.
 */
namespace GrapeCity.DataVisualization.Chart
{
  public class ConnectionPointCondition : ICondition
  {
    public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
    {
      return target.needConnectingLines() || LayoutHelper.__isFitAngle(LayoutHelper.__getAngleByPoints(validateInformation.posInfo.rotatedRectangle.center, validateInformation.pieCenter), target.startAngle(), target.endAngle());
    }
  }
}
