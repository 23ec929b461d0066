/*
 * Requires a label drawn without connecting lines to have its centre's angle from the pie centre
 * within its own start and end angles.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class ConnectionPointCondition : ICondition
    {
        public bool isValidPosition(_RadialBarDataLabelViewEx target, _ValidateInformation validateInformation)
        {
            if (!target.needConnectingLines())
            {
                return LayoutHelper.__isFitAngle(LayoutHelper.__getAngleByPoints(
                    validateInformation.posInfo.rotatedRectangle.center, validateInformation.pieCenter), target.startAngle(), target.endAngle());
            }
            // Labels drawn with connecting lines pass at any angle.
            return true;
        }
    }
}
