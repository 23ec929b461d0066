/*
 * Point attachment agent that always offers the same stored point, with horizontal and vertical
 * directions; it offers nothing when built with null.
 */
using GrapeCity.ActiveReports.Rdl.Diagnostics;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SimplePointAttachmentAgent : _PointAttachmentAgent
	{
		private readonly IPoint _fixedPoint;
		public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
		{
			if(_fixedPoint != null)
				return new PointAttachInfo(_fixedPoint, Vector.horizon(), Vector.vertical(), Vector.horizon(), Vector.vertical());
			return default;
		}

		public _SimplePointAttachmentAgent(IPoint point)
		{
			// The point is cloned, so later changes to the caller's point don't move the anchor.
			if(point != null)
				this._fixedPoint = point.clone();
			else
				this._fixedPoint = null;
		}
	}
}
