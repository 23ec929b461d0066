/*
 * Providers that read another series' cached points, exposing either their X values or one Y value
 * per point; Count equals that cache's length.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class SeriesDataProvider : IDataCollection
	{
		private Series referencedSeries;

		public SeriesDataProvider(Series referencedSeries)
		{
			this.referencedSeries = referencedSeries;
		}

		public Series ReferencedSeries
		{
			get
			{
				return this.referencedSeries;
			}
		}

		public abstract int Count
		{
			get;
		}

		public abstract object this[int index]
		{
			get;
		}
	}

	internal sealed class XSeriesDataProvider : SeriesDataProvider
	{
		public XSeriesDataProvider(Series referencedSeries) : base(referencedSeries)
		{
		}

		public override int Count
		{
			get
			{
				return this.ReferencedSeries.CachedData.Length;
			}
		}

		public override object this[int index]
		{
			get
			{
				return this.ReferencedSeries.CachedData[index].XValue;
			}
		}
	}

	internal sealed class YSeriesDataProvider : SeriesDataProvider
	{
		private readonly int yIndex;

		public YSeriesDataProvider(Series referencedSeries, int yIndex) : base(referencedSeries)
		{
			this.yIndex = yIndex;
		}

		public override int Count
		{
			get
			{
				return this.ReferencedSeries.CachedData.Length;
			}
		}

		public override object this[int index]
		{
			get
			{
				// yIndex is fixed at construction and is not checked against each point's YValues
				// length.
				return this.ReferencedSeries.CachedData[index].YValues[this.yIndex];
			}
		}
	}
}
