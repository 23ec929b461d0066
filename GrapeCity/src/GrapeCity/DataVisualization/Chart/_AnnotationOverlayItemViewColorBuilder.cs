/*
 * Decides whether an annotation overlay item should be colored from the chart palette, using the
 * overlay option's type and whether its style already sets a stroke or fill.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _AnnotationOverlayItemViewColorBuilder
    {
        IAnnotationOverlayView _annotaionOverlayView;
        public _AnnotationOverlayItemViewColorBuilder(IAnnotationOverlayView annotaionOverlayView)
        {
            _annotaionOverlayView = annotaionOverlayView;
        }
        public bool _shouldApplyColorFromPalette()
        {
            // With no overlay view there is no option to inspect, so the palette is not applied.
            if (_annotaionOverlayView == null)
            {
                return false;
            }
            var annotationOverlayOption = _annotaionOverlayView._getAnnotationOverlayDefinition()._getAnnotationOverlayOption();
            var type = annotationOverlayOption.type;
            switch (type)
            {
                // Text and image annotations never take palette colors.
                case "Text":
                    return false;
                case "Image":
                    return false;
                case "Line":
                    // A line only needs a stroke, so a missing style or stroke means the palette
                    // supplies it.
                    return annotationOverlayOption.style?.stroke == null;
                default:
                    // Other shapes need both fill and stroke; if the style is null the first test
                    // short-circuits, so a missing style or either color lets the palette apply.
                    return annotationOverlayOption.style?.fill == null || annotationOverlayOption.style.stroke == null;
            }
        }
    }
}
