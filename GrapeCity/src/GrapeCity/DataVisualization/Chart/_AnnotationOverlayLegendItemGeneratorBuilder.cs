/*
 * Chooses the legend generator for an annotation overlay from the string returned by _type(). The
 * Line and Text generators read the label and option themselves; Ellipse, Rectangle, Needle and
 * Path get the label and the annotation style; Image gets only the label. _bulid only forwards to
 * _bulid1.
 */
namespace GrapeCity.DataVisualization.Chart {

    public class _AnnotationOverlayLegendItemGeneratorBuilder {

        public IAnnotationLegendItemsGenerater _bulid(IAnnotationOverlayView annotaionOverlayView) {
            return this._bulid1(annotaionOverlayView);
        }

        private IAnnotationLegendItemsGenerater _bulid1(IAnnotationOverlayView annotationOverlayView) {
            var annoType = annotationOverlayView._type();
            switch (annoType) {
            case "Line":
                return new LineLegendItemsGenerater((annotationOverlayView));
            case "Ellipse":
                return new EllipseLegendItemsGenerator(annotationOverlayView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().label, annotationOverlayView._annotationStyle());
            case "Needle":
            case "Rectangle":
            // Needle and Path share the rectangle generator, so their legend swatch is a rectangle
            // symbol.
            case "Path":
                return new RectLegendItemsGenerater(annotationOverlayView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().label, annotationOverlayView._annotationStyle());
            case "Image":
                return new ImageLegendItemsGenerator(annotationOverlayView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption().label);
            case "Text":
                return new TextLegendItemsGenerater((annotationOverlayView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption() as GrapeCity.DataVisualization.Options.ITextOverlayOption));
            }
            // Any other type name, null included, gives null, so callers must handle a missing
            // generator.
            return null;
        }
    }
}
