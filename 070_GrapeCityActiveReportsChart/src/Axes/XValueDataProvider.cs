/*
 * Returns the X value of the point being built, whatever the index. Count is 0 until a point is
 * set, so in CalcRowsCountForProviders it never adds rows.
 */
namespace GrapeCity.ActiveReports.Chart.Axes
{
    internal sealed class XValueDataProvider : PointDataProvider {

        public XValueDataProvider() :base()
		{
		}

        public override int Count
        {
            get
            {
                if (CurrentPoint != null)
                {
                    return base.Count;
                }
                return 0;
            }
        }

        public override object this[int index]
        {
            get
            {
                return CurrentPoint.XValue;
            }
        }
    }
}
