/*
 * Chooses the legend item generator for an annotation overlay by the type string its view reports.
 * Line and text generators receive the overlay or its option and read what they need themselves.
 * Image, rectangle-like and ellipse generators receive the label up front, and all but image also
 * receive the annotation style.
 */
namespace GrapeCity.DataVisualization.Chart
{
    public class _AnnotationOverlayLegendItemGeneratorBuilder
    {
        public IAnnotationLegendItemsGenerater _bulid(IAnnotationOverlayView annotaionOverlayView)
        {
            return _bulid0(annotaionOverlayView);
        }

        IAnnotationLegendItemsGenerater _bulid0(IAnnotationOverlayView overlayView)
        {
            switch (overlayView._type())
            {
                case "Line":
                    return new LineLegendItemsGenerater(overlayView);
                case "Image":
                    return new ImageLegendItemsGenerator(overlayView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption()
                        .label);
                // Needle and path annotations share the rectangle generator and therefore its
                // rectangle symbol.
                case "Rectangle":
                case "Needle":
                case "Path":
                    return new RectLegendItemsGenerater(overlayView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption()
                            .label,
                        overlayView._annotationStyle());
                case "Ellipse":
                    return new EllipseLegendItemsGenerator(overlayView._getAnnotationOverlayDefinition()
                            ._getAnnotationOverlayOption()
                            .label,
                        overlayView._annotationStyle());
                case "Text":
                    return new TextLegendItemsGenerater(overlayView._getAnnotationOverlayDefinition()
                        ._getAnnotationOverlayOption() as ITextOverlayOption);
                // Any other type string gets null, meaning no generator. The switch compares
                // exactly, so a different casing such as "line" also lands here.
                default:
                    return null;
            }
        }
    }
}
