/*
 * Exposes one Y component, chosen by yIndex, of each cached point of another series. For example,
 * with yIndex 1, row 4 returns CachedData[4].YValues[1]; Count follows the referenced series'
 * CachedData length.
 */
namespace GrapeCity.ActiveReports.Chart.Axes
{
    internal sealed class ForeignYDataProvider : SeriesDataProvider
    {
        private int yIndex;

        public ForeignYDataProvider(Series referencedSeries, int yIndex) :base(referencedSeries)
		{
            this.yIndex = yIndex;
        }

        public override int Count
        {
            get { return ReferencedSeries.CachedData.Length; }
        }

        public override object this[int index]
        {
            get {
                return ReferencedSeries.CachedData[index].YValues[yIndex]; 
            }
        }
    }
}
