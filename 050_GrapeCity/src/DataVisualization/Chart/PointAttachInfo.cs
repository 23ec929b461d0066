/*
 * Holds the data needed to place an item at a point: the anchor point, the axis directions and the
 * directions to use when offsetting from it.
 */
using GrapeCity.ActiveReports.Rdl.Diagnostics;

namespace GrapeCity.DataVisualization.Chart
{
	public class PointAttachInfo
	{
		public IPoint point { get; set; }
		public Vector xDir { get; set; }
		public Vector yDir { get; set; }
		public Vector xOffsetDir { get; set; }
		public Vector yOffsetDir { get; set; }

		public PointAttachInfo(IPoint point,
			Vector xDir,
			Vector yDir,
			Vector xOffsetDir,
			Vector yOffsetDir
			)
		{
			this.point = point;
			this.xDir = xDir;
			this.yDir = yDir;
			this.xOffsetDir = xOffsetDir;
			this.yOffsetDir = yOffsetDir;
		}
	}
}
