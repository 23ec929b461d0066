/*
 * Rectangle attachment agent for symbol points that handles every annotation whose placement is
 * not Auto. It turns the point's bounding rectangle into a rectangle rotated to the series' X/Y
 * directions. It also records the auto directions built for that point.
 */
using GrapeCity.ActiveReports.Rdl.Diagnostics;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
	public class _CartesianSymbolPointViewRectangleAttachmentAgent : _CartesianPointViewRectangleAttachmentAgent
	{
		public override _RectangleAttachInfo rectAttachmentInfo(IQueryInterface obj)
		{
			return __rectAttachmentInfo(_pointView());
		}

		private _RectangleAttachInfo __rectAttachmentInfo(ICartesianPointView _this)
		{
			var direction = AnnotationLib._getXYDirection(_this._getCartesianSeriesView()._getCartesianGroupView(), null);
			var xDir = direction.xDir;
			var yDir = direction.yDir;
			var rect = _this._boundRectangle();
			if (rect == null)
				return null;
			// A width or height of zero or less is raised to 1e-05, so the rotated rectangle never
			// has zero size.
			if (rect.width <= 0d)
				rect.width = 1e-05;
			if (rect.height <= 0d)
				rect.height = 1e-05;
			var info = AnnotationLib._getRotateRectangleFromRectAndDir(xDir, yDir, rect);
			// The same variable is reused for the point-specific auto directions, which are stored
			// apart from the rectangle's own axes.
			direction = AnnotationLib._PointAutoDirectionBuilder(_this);
			info.AutoXDir = direction.xDir;
			info.AutoYDir = direction.yDir;
			return info;
		}

		private bool __filter(IAnnotationPosition _this)
		{
			if (_this == null)
				return false;
			return _this.placement == Placement.Auto;
		}

		public override bool _filter(IQueryInterface obj)
		{
			var _this = _queryInterface(obj, nameof(IAnnotationPosition)) as IAnnotationPosition;
			// This is the inverse of the auto point agent's test, so annotations without a
			// position or with non-Auto placement land here.
			return !__filter(_this);
		}

		public _CartesianSymbolPointViewRectangleAttachmentAgent(ISymbolCartesianPointView pointView) : base(pointView)
		{
		}
	}
}
