/*
 * Providers whose value comes from the current PointData, set per point through SetPointData.
 * XValueDataProvider reports zero rows until a point is assigned.
 */
namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal abstract class PointDataProvider : IDataCollection
	{
		internal PointData pointData;

		public virtual int Count
		{
			get
			{
				return 1;
			}
		}
		
		public abstract object this[int index]
		{
			get;
		}

		internal virtual void SetPointData(PointData point)
		{
			pointData = point;
		}
	}

	internal sealed class XValueDataProvider : PointDataProvider
	{
		public override int Count
		{
			get
			{
				if (pointData != null)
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
				return pointData.XValue;
			}
		}
	}
}
