/*
 * Attachment agent that anchors annotations on a Cartesian symbol point when their placement is
 * Auto. _filter and pointAttachmentInfo both read the object's IAnnotationPosition, and only Auto
 * placement passes. _getPointAttachInfo takes the series' X/Y directions and the point's bounding
 * rectangle. It then moves the anchor from the rectangle's center to the inner or outer edge along
 * the value direction. Polygonal or radial axis modes get no anchor.
 */
using GrapeCity.ActiveReports.Rdl.Diagnostics;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CartesianSymbolPointViewAutoPointAttachmentAgent : _PointAttachmentAgent
	{
		public _CartesianSymbolPointViewAutoPointAttachmentAgent(ISymbolCartesianPointView pointView)
		{
			this._pointView_attachAgent = pointView;
		}
		private readonly ISymbolCartesianPointView _pointView_attachAgent;

		protected ISymbolCartesianPointView _pointView()
		{
			return _pointView_attachAgent;
		}

		/// <summary>
		/// A missing IAnnotationPosition counts as not matching.
		/// </summary>
		private bool __filter(IAnnotationPosition _this)
		{
			if (_this == null)
				return false;
			return _this.placement == Placement.Auto;
		}

		public override bool _filter(IQueryInterface obj)
		{
			var _this = _queryInterface(obj, nameof(IAnnotationPosition)) as IAnnotationPosition;
			return __filter(_this);
		}

		public override PointAttachInfo pointAttachmentInfo(IQueryInterface obj)
		{
			var _this = _queryInterface(obj, nameof(IAnnotationPosition)) as IAnnotationPosition;
			// Non-Auto placements yield null, which leaves them to the rectangle agent.
			if (!__filter(_this))
				return null;
			return _getPointAttachInfo(_pointView(), _this.position);
		}

		public override void _onAttached(IOverlayItemView overlayItemView)
		{
			_pointView()._overlayItemViews().push(overlayItemView);
		}

		protected PointAttachInfo _getPointAttachInfo(ICartesianPointView pointView, AnnotationPosition position)
		{
			// Horizontal and vertical are only defaults; the series directions overwrite them
			// below.
			var info = new PointAttachInfo(null, Vector.horizon(), Vector.vertical(), Vector.horizon(), Vector.vertical());
			var axisMode = pointView._getCartesianSeriesView()._getCartesianGroupView()._getCartesianPlotView()._getCartesianPlotDefinition()._getAxisMode();
			// No anchor is computed for polygonal or radial plots.
			if (axisMode == AxisMode.Polygonal || axisMode == AxisMode.Radial)
				return null;

			var direction = AnnotationLib._getXYDirection(pointView._getCartesianSeriesView()._getCartesianGroupView(), null);
			info.xOffsetDir = direction.xDir;
			info.xDir = direction.xDir;
			info.yOffsetDir = direction.yDir;
			info.yDir = direction.yDir;
			// For non-positive points the value direction is flipped, so "inside" and "outside"
			// follow the direction the point grows.
			if (!pointView._isPositive())
				info.yDir = direction.yDir.reverse();
			// After any flip, xDir is reversed when the cross product turns negative, so the two
			// directions keep their original orientation.
			if (info.yDir.cross(info.xDir) < 0d)
				info.xDir = info.xDir.reverse();

			var rect = pointView._boundRectangle();
			if (rect == null)
				return null;
			// The center is cloned, so later edge moves don't alter the rectangle.
			info.point = rect.center.clone();
			// Hidden points and Center position stay at the rectangle's center.
			if (!pointView._isVisible() || position == AnnotationPosition.Center)
				return info;

			// A vertical value direction picks top or bottom. For example, yDir.y = 1 with Inside
			// gives y = rect.top, and Outside gives rect.bottom. A purely horizontal direction
			// picks left or right instead.
			if (info.yDir.y != 0d)
			{
				if (info.yDir.y > 0d)
					info.point.y = position == AnnotationPosition.Inside ? rect.top : rect.bottom;
				else
					info.point.y = position == AnnotationPosition.Inside ? rect.bottom : rect.top;
			}
			else
			{
				if (info.yDir.x > 0d)
					info.point.x = position == AnnotationPosition.Inside ? rect.left : rect.right;
				else
					info.point.x = position == AnnotationPosition.Inside ? rect.right : rect.left;
			}
			return info;
		}
	}
}
