/*
 * Builds a rectangle annotation for a cartesian overlay item. Nothing is stored: width, height and
 * angle are recomputed from the rectangle overlay option on every read. Each read passes the
 * property name and the option's value through _innerProperty. _customizeAnnotation copies the
 * results onto the _PositionRectangleAnnotation.
 */
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    public abstract class _CartesianCoordinatePointRectangleAnnotationOverlayItemView : _XyCoordinateValueCartesianAnnotationOverlayItemView, IRectangleOverlayItemModel
    {
        public _CartesianCoordinatePointRectangleAnnotationOverlayItemView(ICartesianAnnotationOverlayView overlayView, ICartesianOverlayGroupView overlayGroupView) : base(overlayView, overlayGroupView)
        {
        }

        public double height
        {
            get
            {
                var option = (IRectangleOverlayOption)(this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption());
                // Width and height always come out as numbers.
                return _AnyTypeExtension._toNumber(this._innerProperty("height", option.height));
            }
        }

        public double width
        {
            get
            {
                var option = (IRectangleOverlayOption)(this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption());
                return _AnyTypeExtension._toNumber(this._innerProperty("width", option.width));
            }
        }

        public double? angle
        {
            get
            {
                var option = (IRectangleOverlayOption)(this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption());
                // Unlike width and height, the angle may end up null, which gives the annotation a
                // null rotate.
                return _AnyTypeUtility._toNumberOrNull(this._innerProperty("angle", option.angle));
            }
        }

        protected override IAnnotation _createAnnotation()
        {
            return new _PositionRectangleAnnotation
            {
                position = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().position,
                placement = this._ownerView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().placement
            };
        }

        protected override void _customizeAnnotation(IAnnotation annotation)
        {
            (annotation as _PositionRectangleAnnotation).width = this.width;
            (annotation as _PositionRectangleAnnotation).height = this.height;
            (annotation as _PositionRectangleAnnotation).rotate = this.angle;
        }
    }
}
