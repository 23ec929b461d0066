using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Represents a class that renders the region where rectangular data points are gathered.
	/// </summary>
	public class _StackBarCluster : _StackClusterView, IStackBarCluster
	{
		/// <summary>
		/// Initializes a new instance of the _StackBarCluster class.
		/// </summary>
		/// <param name="plotview">Renders the set of view-options of star-global clustered charts.</param>
		/// <param name="cluster">Data point view list.</param>
		public _StackBarCluster(ICartesianPlotView plotview, System.Collections.Generic.List<ICartesianPointView> cluster)
			: base(plotview, cluster)
		{
		}

		/// <summary>
		/// Gets the rectangle in which the region where rectangular data points are gathered is rendered.
		/// </summary>
		/// <returns>Rectangle in which the region is rendered.</returns>
		public IRectangle _rectangle()
		{
			// The result is the union of the member rectangles, so the label anchors to the outer
			// edge of the whole stack. With no points the result is null.
			IRectangle rc = null;
			foreach (var point in _points())
			{
				if (rc == null)
				{
					// The first rectangle is taken as is, because a union needs two rectangles to
					// start from.
					rc = point._rectangle();
					continue;
				}
				rc = _RectangleUtility._unionOfRectangles(new IRectangle[] { rc, point._rectangle() });
			}
			return rc;
		}
	}
}
