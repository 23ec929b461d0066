/*
 * Places text annotations on chart points chosen by the point path in the overlay option. Building
 * walks the resolved point views and creates a text item view for each text cartesian point. Item
 * views are not stored here; each lookup walks the point views again and keeps the overlay items
 * whose owner is this view. `useData` initializes those items and applies conditional formatting.
 * The view's bounding box is the union of its items' boxes.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _TextPointAnnotationOverlayView : _BaseAnnotationOverlayView<IPlotView, IAnnotationOverlayDefinition, IAnnotationOverlayItemView>, IBoxBounded, IQueryInterface
    {
        public _TextPointAnnotationOverlayView(IPlotView plotView, IAnnotationOverlayDefinition definition) : base(plotView, definition)
        {
        }
        /// <summary>
        /// Turns a null parse result into an empty list, so callers can loop without null checks.
        /// </summary>
        List<IPointView> _pointViews()
        {
            var result = AnnotationLib._parsePointPath(this._ownerView, this._definition._getAnnotationOverlayOption().pointPath);
            if (result == null)
            {
                return new List<IPointView>();
            }
            else
            {
                return result;
            }
        }

        protected _TextPointAnnotationOverlayItemView _createOverlayItemView(_TextCartesianPointView pointView)
        {
            return this._createTextOverlayItemView(this, pointView);
        }
        private _TextPointAnnotationOverlayItemView _createTextOverlayItemView(_TextPointAnnotationOverlayView overlayView, ICartesianPointView pointView)
        {
            // Only the "Text" overlay type makes an item; any other type gives null.
            if (overlayView._type() == "Text")
            {
                return new _TextPointTextAnnotationOverlayItemView(overlayView, pointView);
            }
            return null;
        }
        /// <summary>
        /// The created item views are not kept in this method. `_getAnnotationOverlayItemViews`
        /// later finds them through each point view's `_overlayItemViews()`.
        /// </summary>
        public override void _buildOverlayItemViews()
        {
            foreach (var item in this._pointViews())
            {
                if (item is _TextCartesianPointView)
                {
                    this._createOverlayItemView(item as _TextCartesianPointView);
                }
            }
        }
        /// <summary>
        /// Each item is initialized before its conditional format rules run.
        /// </summary>
        public override void useData()
        {
            foreach (var item in this._getAnnotationOverlayItemViews())
            {
                item.initialize();
                item._runConditionalFormatRules();
            }
        }
        /// <summary>
        /// Point views that are not text cartesian are skipped. Items owned by other overlays on
        /// the same point are filtered out by `_isChild`.
        /// </summary>
        public override List<IAnnotationOverlayItemView> _getAnnotationOverlayItemViews()
        {
            var r = new List<IAnnotationOverlayItemView>();
            foreach (var item in this._pointViews())
            {
                if (item is _TextCartesianPointView)
                {
                    foreach (var overlayItemView in (item as _TextCartesianPointView)._overlayItemViews())
                    {
                        var child = this._isChild(overlayItemView);
                        if (child != null)
                        {
                            r.push(child);
                        }
                    }
                }
            }
            return r;
        }
        /// <summary>
        /// Returns null when the item belongs to another overlay view or is not a text point text
        /// item.
        /// </summary>
        protected _TextPointTextAnnotationOverlayItemView _isChild(IOverlayItemView overlayItemView)
        {
            if (overlayItemView._getOverlayView() == this)
            {
                return overlayItemView as _TextPointTextAnnotationOverlayItemView;
            }
            return null;
        }

        /// <summary>
        /// Children without an `IBoxBounded` interface add nothing to the union.
        /// </summary>
        public IRectangle CloneRectangle()
        {
            var boxArray = new List<IRectangle>();
            foreach (var item in this._getAnnotationOverlayItemViews())
            {
                var childView = (item.queryInterface("IBoxBounded") as IBoxBounded);
                if (childView != null)
                {
                    boxArray.push(childView.CloneRectangle());
                }
            }
            // With no boxed children the result is null, not an empty rectangle.
            if (boxArray.Count > 0)
            {
                return _RectangleUtility._unionOfRectangles(boxArray.toArray());
            }
            else
            {
                return null;
            }
        }

        public override IQueryInterface queryInterface(string name)
        {
            // Wraps this view through `BoxBounded.Pack` rather than returning it directly; other
            // names go to the base class.
            if (name == "IBoxBounded")
            {
                return BoxBounded.Pack(this);
            }
            else
            {
                return base.queryInterface(name);
            }
        }
    }
}
