/*
 * Exposes the X values of another series' cached points; both Count and the indexer read
 * CachedData on each access, so values reflect that array at read time.
 */
namespace GrapeCity.ActiveReports.Chart.Axes
{
    internal sealed class ForeignXDataProvider : SeriesDataProvider
    {

		public ForeignXDataProvider(Series referencedSeries) :base(referencedSeries)
		{
		}

        public override int Count
        {
            get { return ReferencedSeries.CachedData.Length; }
        }

        public override object this[int index]
        {
            get { return ReferencedSeries.CachedData[index].XValue; }
        }
    }
}
