/*
 * A PointStyleSet with nothing added; it starts with a blank default style.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal class DefaultPointStyleSet : PointStyleSet
    {
        public DefaultPointStyleSet() : base()
        {
        }
    }
}
