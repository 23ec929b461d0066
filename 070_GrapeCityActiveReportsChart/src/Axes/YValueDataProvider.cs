/*
 * Returns the Y component at the fixed yIndex of the point being built, ignoring the index
 * argument; Count keeps the base value of 1.
 */
namespace GrapeCity.ActiveReports.Chart.Axes
{
    internal sealed class YValueDataProvider : PointDataProvider
    {
        private int yIndex;

		private YValueDataProvider() :base()
		{
		}

        public YValueDataProvider(int yIndex) :base()
		{
            this.yIndex = yIndex;
        }

       

        public override object this[int index]
        {
            get
            {
                return CurrentPoint.YValues[yIndex];
            }
        }
    }
}
