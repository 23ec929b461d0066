/*
 * Specializes point annotations for text. Each point gets a text item view. When the definition
 * names a text group and the point already holds a text item with that group name, the new item is
 * instead a grouped view linked to the existing one. Layout walks this overlay's items and lays
 * out the text items inside one transform scope on the render.
 */
using System.Numerics;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CartesianPointTextAnnotationOverlayView :
    _CartesianPointAnnotationOverlayView
    {
        public _CartesianPointTextAnnotationOverlayView(ICartesianPlotView ownerView, ITextAnnotationOverlayDefinition definition) : base(ownerView, definition)
        {
        }

        public ITextAnnotationOverlayDefinition _textAnnotationOverlayDefinition()
        {
            return _definition as ITextAnnotationOverlayDefinition;
        }

        /// <summary>
        /// Passing this, typed as the text overlay, selects the private text overload below instead
        /// of the base type switch.
        /// </summary>
        protected override IXyCoordinateValueCartesianAnnotationOverlayItemView _createOverlayItemView(ICartesianPointView pointView, ICartesianOverlayGroupView overlayGroupView)
        {
            var px = this._createOverlayItemView(this, overlayGroupView, pointView);
            if (px != null)
            {
                px._bindPointView(pointView);
            }
            return px;
        }

        /// <summary>
        /// Returns the first of the point's overlay items that is a
        /// _TextXyCoordinatePointAnnotationOverlayItemView whose group name is equal by string
        /// value, or null if there is none.
        /// </summary>
        private ITextXyCoordinateValueCartesianAnnotationOverlayItemView _getTextXyCoordinatePointAnnotationOverlayItemView(ICartesianPointView pointView, string groupName)
        {
            foreach (var overlayItemView in pointView._overlayItemViews())
            {
                if (overlayItemView is _TextXyCoordinatePointAnnotationOverlayItemView)
                {
                    if ((overlayItemView as _TextXyCoordinatePointAnnotationOverlayItemView)._groupName() == groupName)
                    {
                        return overlayItemView as _TextXyCoordinatePointAnnotationOverlayItemView;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A null overlay or point gives null, which the caller does not bind. A null group name
        /// skips the lookup and yields a plain text item. With a name such as "A", an existing
        /// group "A" text item on the same point makes the result a grouped item wrapping it.
        /// </summary>
        private IXyCoordinateValueCartesianAnnotationOverlayItemView _createOverlayItemView(_CartesianPointTextAnnotationOverlayView that, ICartesianOverlayGroupView overlayGroupView, ICartesianPointView pointView)
        {
            if (that != null && pointView != null)
            {
                var groupName = that._textAnnotationOverlayDefinition()._textGroupOverlayOption().groupName;
                if (groupName != null)
                {
                    ITextXyCoordinateValueCartesianAnnotationOverlayItemView textXyPointAnnotationOverlayItemView = this._getTextXyCoordinatePointAnnotationOverlayItemView(pointView, groupName);
                    if (textXyPointAnnotationOverlayItemView != null)
                        return new _GroupedTextXyPointCartesianAnnotationOverlayItemView(that, overlayGroupView, pointView, textXyPointAnnotationOverlayItemView);
                }
                return new _TextXyPointAnnotationOverlayItemView(that, overlayGroupView, pointView, groupName);
            }
            return null;
        }

        protected override void _layoutContent(IRender render, IRenderContext context)
        {
            // Item layouts run between beginTransform and restoreTransform, so the render's
            // transform scope is closed after the last item.
            render.beginTransform();
            foreach (var annotationOverlayItemView in _getAnnotationOverlayItemViews())
            {
                // Items that are not of this text type are skipped.
                if (annotationOverlayItemView is _TextXyCoordinatePointAnnotationOverlayItemView)
                {
                    (annotationOverlayItemView as _TextXyCoordinatePointAnnotationOverlayItemView)._layout(render, context);
                }
            }
            render.restoreTransform();
        }
    }
}
