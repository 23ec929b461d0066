/*
 * Base for providers that read from the point currently being built rather than from a row index:
 * SetPointData stores the point and subclasses read CurrentPoint.
 */
namespace GrapeCity.ActiveReports.Chart.Axes
{
    internal abstract class PointDataProvider : IIndexedList
    {
        internal PointData CurrentPoint;

        internal virtual void SetPointData(PointData pointData)
        {
            this.CurrentPoint = pointData;
        }

        public virtual int Count
        {
            get { return 1; }
        }

        public abstract object this[int index] { get ; }
    }
}
