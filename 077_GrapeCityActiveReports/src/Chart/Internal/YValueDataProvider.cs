/*
 * Returns the current point's Y value at the fixed index given at construction.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class YValueDataProvider : PointDataProvider
	{
		private readonly int yIndex;

		private YValueDataProvider()
		{
		}
		public YValueDataProvider(int yIndex)
		{
			this.yIndex = yIndex;
		}

		public override object this[int index]
		{
			get
			{
				return pointData.YValues[yIndex];
			}
		}
	}
}
