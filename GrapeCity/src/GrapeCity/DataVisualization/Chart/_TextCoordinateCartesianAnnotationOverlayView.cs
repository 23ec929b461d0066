/*
 * Text annotation overlay on a cartesian plot that creates one item view per coordinate value.
 * When the definition names a text group, it searches every text coordinate overlay of the owner
 * plot with the same group name. If one of those holds a point item at an equal coordinate, the
 * new item wraps it as a grouped item. Otherwise a standalone text item is made. Layout draws only
 * the point items, inside one begin/restore transform pair.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _TextCoordinateCartesianAnnotationOverlayView : _CoordinateValueCartesianAnnotationOverlayView, ITextCoordinateCartesianAnnotationOverlayView
    {
        public _TextCoordinateCartesianAnnotationOverlayView(ICartesianPlotView ownerView, ITextAnnotationOverlayDefinition definition) : base(ownerView, definition) { }
        public ITextAnnotationOverlayDefinition _textAnnotationOverlayDefinition()
        {
            return this._definition as ITextAnnotationOverlayDefinition;
        }
        protected override IXyCoordinateValueCartesianAnnotationOverlayItemView _createOverlayItemView(ICoordinateValue coordinateValue, ICartesianOverlayGroupView overlayGroupView)
        {
            // The factory decides between a grouped and a standalone item. The coordinate value is
            // then bound to whichever item is returned.
            IXyCoordinateValueCartesianAnnotationOverlayItemView annotationOverlayItemView = _createTextXyCoordinateValueOverlayItemView((ITextCoordinateCartesianAnnotationOverlayView)this, overlayGroupView, coordinateValue);
            if (annotationOverlayItemView != null)
                annotationOverlayItemView._bindCoordinateValue(coordinateValue);
            return annotationOverlayItemView;
        }
        private ITextXyCoordinateValueCartesianAnnotationOverlayItemView _findOverlayItemView(IPlotView plotView, ICoordinateValue coordinateValue, string groupName)
        {
            foreach (var overlayView in plotView._getOverlayViews())
            {
                // All three interface checks must pass. Only text coordinate cartesian annotation
                // overlays are searched, and this overlay is among them.
                if (overlayView is IAnnotationOverlayView && overlayView is ICartesianAnnotationOverlayView && overlayView is ITextCoordinateCartesianAnnotationOverlayView)
                {
                    var annotationOverlayView = (ITextCoordinateCartesianAnnotationOverlayView)overlayView;
                    // Group names are compared by ordinal string equality, so names that differ
                    // only in case form separate groups.
                    if (annotationOverlayView._textAnnotationOverlayDefinition()._textGroupOverlayOption().groupName == groupName)
                    {
                        foreach (var annotationOverlayItemView in annotationOverlayView._getAnnotationOverlayItemViews())
                        {
                            // The first point item whose coordinate value the shared comparer
                            // calls equal wins. Search order is the plot's overlay order, then
                            // item order within each overlay.
                            if (annotationOverlayItemView is _TextXyCoordinatePointAnnotationOverlayItemView && _CoordinateValueEqualityComparer._coordinateValueEqualityComparer._equalsWith(coordinateValue, ((_TextXyCoordinatePointAnnotationOverlayItemView)annotationOverlayItemView)._coordinateValue()))
                            {
                                return (_TextXyCoordinatePointAnnotationOverlayItemView)annotationOverlayItemView;
                            }
                        }
                    }
                }
            }
            return null;
        }
        private IXyCoordinateValueCartesianAnnotationOverlayItemView _createTextXyCoordinateValueOverlayItemView(ITextCoordinateCartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView, ICoordinateValue coordinateValue)
        {
            var groupName = overlayView._textAnnotationOverlayDefinition()._textGroupOverlayOption().groupName;
            // A null group name skips the search entirely, so the standalone item receives null as
            // its group name.
            if (groupName != null)
            {
                ITextXyCoordinateValueCartesianAnnotationOverlayItemView annotationOverlayItemView = _findOverlayItemView(overlayView._getCartesianPlotView(), coordinateValue, groupName);
                if (annotationOverlayItemView != null)
                    return new _GroupedTextXyCoordinateValueCartesianAnnotationOverlayItemView(overlayView, overlayGroupView, annotationOverlayItemView);
            }
            // This path is reached when there is no group name or when no matching point item was
            // found in any overlay sharing the group.
            return new _TextXyCoordinateValueAnnotationOverlayItemView(overlayView, overlayGroupView, groupName);
        }

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            // The transform begun here is restored after the loop, so any transform changes made
            // by the items' layout do not leak into later drawing.
            render.beginTransform();
            foreach (var annotationOverlayItemView in _getAnnotationOverlayItemViews())
            {
                // Grouped items are not laid out here; only
                // _TextXyCoordinatePointAnnotationOverlayItemView instances take part.
                if (annotationOverlayItemView is _TextXyCoordinatePointAnnotationOverlayItemView)
                    ((_TextXyCoordinatePointAnnotationOverlayItemView)annotationOverlayItemView)._layout(render, context);
            }
            render.restoreTransform();
        }
    }
}
