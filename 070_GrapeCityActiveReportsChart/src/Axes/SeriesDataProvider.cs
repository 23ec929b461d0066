/*
 * Base for providers that read points of another series; ReferencedSeries is also what
 * CheckFormulaProviderRecursion follows when looking for reference cycles between series.
 */
namespace GrapeCity.ActiveReports.Chart.Axes
{
    internal abstract class SeriesDataProvider : IIndexedList
    {
        private Series referencedSeries;

        public SeriesDataProvider(Series referencedSeries) :base()
		{
			this.referencedSeries = referencedSeries;
		}

        public Series ReferencedSeries
        {
            get { return referencedSeries; }
        }

        public abstract int Count { get; }

        public abstract object this[int index] { get; }
    }
}
