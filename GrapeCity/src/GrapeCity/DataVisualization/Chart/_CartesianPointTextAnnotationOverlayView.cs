/*
 * Specializes point annotations for text, building text items that can join an earlier text item
 * sharing the same group name. All text items are laid out inside a single render transform.
 * Creation goes through the overridden factory, which reads the group name from the text group
 * option before choosing a grouped or a plain item.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPointTextAnnotationOverlayView : _CartesianPointAnnotationOverlayView
    {
        public _CartesianPointTextAnnotationOverlayView(ICartesianPlotView ownerView, ITextAnnotationOverlayDefinition definition)
            : base(ownerView, definition)
        {
        }

        public ITextAnnotationOverlayDefinition _textAnnotationOverlayDefinition()
        {
            return _definition as ITextAnnotationOverlayDefinition;
        }

        /// <summary>
        /// Overrides the shape factory, so the overlay type string is not consulted and every
        /// non-null point gets a text item.
        /// </summary>
        protected override IXyCoordinateValueCartesianAnnotationOverlayItemView _createOverlayItemView(ICartesianPointView pointView, ICartesianOverlayGroupView overlayGroupView)
        {
            var overlayItemView = _createOverlayItemView(this, overlayGroupView, pointView);

            if (overlayItemView != null)
            {
                overlayItemView._bindPointView(pointView);
            }

            return overlayItemView;
        }

        private ITextXyCoordinateValueCartesianAnnotationOverlayItemView _getOverlayItemView(ICartesianPointView pointView, string groupName)
        {
            foreach (var el in pointView._overlayItemViews())
            {
                // Only items of the plain text item class are matched, and group names are
                // compared by value.
                if (el is _TextXyCoordinatePointAnnotationOverlayItemView && (el as _TextXyCoordinatePointAnnotationOverlayItemView)._groupName() == groupName)
                {
                    return el as _TextXyCoordinatePointAnnotationOverlayItemView;
                }
            }

            return null;
        }

        private IXyCoordinateValueCartesianAnnotationOverlayItemView _createOverlayItemView(
                   _CartesianPointTextAnnotationOverlayView overlayView,
                   ICartesianOverlayGroupView overlayGroupView,
                   ICartesianPointView pointView)
        {
            if (pointView == null)
            {
                return null;
            }

            if (overlayView == null)
            {
                return null;
            }

            // Both null checks above must pass first, because the definition is reached through
            // the overlay.
            var groupName = overlayView._textAnnotationOverlayDefinition()._textGroupOverlayOption().groupName;

            if (groupName != null)
            {
                // For two text overlays with group name g on one point, the first finds no match
                // and makes a plain item; the second, if the first is already on the point's list,
                // wraps it in a grouped item.
                var groupedItemView = _getOverlayItemView(pointView, groupName);

                if (groupedItemView != null)
                {
                    return new _GroupedTextXyPointCartesianAnnotationOverlayItemView(overlayView, overlayGroupView, pointView, groupedItemView);
                }
            }

            // Reached when the group name is null or no earlier item matches; the group name,
            // possibly null, is kept on the new item.
            return new _TextXyPointAnnotationOverlayItemView(overlayView, overlayGroupView, pointView, groupName);
        }

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            // The transform is restored only after all items are laid out, so every text item
            // shares one transform scope.
            render.beginTransform();

            foreach (var el in _getAnnotationOverlayItemViews())
            {
                // Items of other classes are collected by the loop but are not laid out here.
                if (el is _TextXyCoordinatePointAnnotationOverlayItemView)
                {
                    (el as _TextXyCoordinatePointAnnotationOverlayItemView)._layout(render, context);
                }
            }

            render.restoreTransform();
        }
    }
}
