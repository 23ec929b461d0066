/*
 * Annotation overlay that places text items on the points named by its option's point path, where
 * only _TextCartesianPointView points take part. _buildOverlayItemViews creates the items, but no
 * list is stored. _getAnnotationOverlayItemViews finds them again by walking each point's overlay
 * items and keeping those whose overlay view is this object. useData then initializes each item
 * before running its conditional format rules, and box unions the item boxes. The point path is
 * parsed again on every call.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;
using System;
namespace GrapeCity.DataVisualization.Chart
{
	public class _TextPointAnnotationOverlayView : _BaseAnnotationOverlayView<IPlotView, IAnnotationOverlayDefinition, IAnnotationOverlayItemView>, IBoxBounded, IQueryInterface
	{
		public _TextPointAnnotationOverlayView(IPlotView plotView, IAnnotationOverlayDefinition definition) :base((IPlotView)plotView, (IAnnotationOverlayDefinition)definition)
		{
		}
		private List<IPointView> _pointViews()
		{
			// A null parse result becomes an empty list, so callers can loop without a null check.
			var pointViews = AnnotationLib._parsePointPath(_ownerView, this._definition._getAnnotationOverlayOption().pointPath);
			if (pointViews == null)
			{
				return new List<IPointView>();
			}
			return pointViews;
		}
		protected _TextPointAnnotationOverlayItemView _createOverlayItemView(_TextCartesianPointView pointView)
		{
			return this._createTextOverlayItemView(this, (ICartesianPointView)pointView);
		}
		private _TextPointAnnotationOverlayItemView _createTextOverlayItemView(_TextPointAnnotationOverlayView overlayView, ICartesianPointView pointView)
		{
			// Only an overlay of type "Text" gets an item. For any other type this returns null
			// and nothing is created.
			if (overlayView._type() == "Text")
			{
				return new _TextPointTextAnnotationOverlayItemView(overlayView, pointView);
			}
			return null;
		}
		public override void _buildOverlayItemViews()
		{
			foreach (var pointView in this._pointViews())
			{
				if (pointView is _TextCartesianPointView)
				{
					// The returned item is discarded here. Later lookups reach it through the
					// point's overlay item views.
					this._createOverlayItemView(pointView as _TextCartesianPointView);
				}
			}
		}
		public override void useData()
		{
			foreach (var itemView in this._getAnnotationOverlayItemViews())
			{
				itemView.initialize();
				itemView._runConditionalFormatRules();
			}
		}
		public override List<IAnnotationOverlayItemView> _getAnnotationOverlayItemViews()
		{
			var itemViews = new List<IAnnotationOverlayItemView>();
			foreach (var pointView in this._pointViews())
			{
				if (pointView is _TextCartesianPointView)
				{
					foreach (IOverlayItemView overlayItemView in (pointView as _TextCartesianPointView)._overlayItemViews())
					{
						_TextPointTextAnnotationOverlayItemView child;
						// Items on the same point that belong to other overlays are skipped. So is
						// a child of this overlay that is not a
						// _TextPointTextAnnotationOverlayItemView, because the as cast yields
						// null.
						if ((child = this._isChild(overlayItemView)) != null)
						{
							ArrayExtension.push<IAnnotationOverlayItemView>(itemViews, new IAnnotationOverlayItemView[] { child });
						}
					}
				}
			}
			return itemViews;
		}
		protected _TextPointTextAnnotationOverlayItemView _isChild(IOverlayItemView overlayItemView)
		{
			if (Object.ReferenceEquals(overlayItemView._getOverlayView(), this))
			{
				return (object)overlayItemView as _TextPointTextAnnotationOverlayItemView;
			}
			return null;
		}
		public IRectangle box()
		{
			List<IRectangle> rectangles = new List<IRectangle>();
			foreach (var itemView in this._getAnnotationOverlayItemViews())
			{
				var boxBounded = itemView.queryInterface("IBoxBounded") as IBoxBounded;
				if (boxBounded != null)
				{
					ArrayExtension.push<IRectangle>(rectangles, new IRectangle[] { boxBounded.box() });
				}
			}
			// With no box-bounded items the overlay reports null rather than an empty rectangle.
			if (rectangles.Count > 0)
			{
				return _RectangleUtility._unionOfRectangles(ArrayExtension.toArray<IRectangle>(rectangles));
			}
			return null;
		}
		public override IQueryInterface queryInterface(string name)
		{
			// Only "IBoxBounded" is answered here, by packing this object. Every other name goes
			// to the base class.
			if (name == "IBoxBounded")
			{
				return BoxBounded._pack((IBoxBounded)this);
			}
			return base.queryInterface((string)name);
		}
	}
}
