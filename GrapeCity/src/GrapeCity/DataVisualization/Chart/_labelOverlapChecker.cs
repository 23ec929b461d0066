/*
 * Decides, label by label, whether each label would overlap earlier ones, and marks it. Each
 * visible label's rectangle is tested against rectangles already registered on the shared render
 * context. Labels that pass are added to context._labels, so list order decides which of two
 * clashing labels stays shown. HideAll also tests against axis, legend, header and footer label
 * rectangles.
 */
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;
using System.Collections.Generic;

namespace GrapeCity.DataVisualization.Chart
{
    using z = System.Decimal;

    public class _LabelOverlapChecker
    {
        public static void _checkOverlap<T>(IRenderContext context, System.Collections.Generic.List<T> labels, OverlappingLabels overlappingLabels)
            where T : IOverlapLabelView
        {
            foreach (var l in labels)
            {
                var isOverlap = false;
                var shape = l._shape();

                // Hidden or shapeless labels are reset to not overlapping and are never
                // registered.
                if (shape == null || !l._isVisible())
                {
                    l._setOverlap(false);
                    continue;
                }

                var rect = shape as _RectangleShape;
                // Non-rectangular shapes are skipped entirely, leaving their overlap flag
                // unchanged.
                if (rect == null)
                {
                    continue;
                }

                switch (overlappingLabels)
                {
                    // Show leaves isOverlap false, so every label is registered and shown.
                    case OverlappingLabels.Show:
                        break;
                    case OverlappingLabels.Hide:
                    case OverlappingLabels.Auto:
                        isOverlap = _checkOverlap(rect, context._labels);
                        break;

                    case OverlappingLabels.HideAll:
                        isOverlap = 
                            _checkOverlap(rect, context._labels) ||
                            _checkOverlap(rect, context._axisLabels) ||
                            _checkOverlap(rect, context._legendsLabels) ||
                            _checkOverlap(rect, context._headerLabels) ||
                            _checkOverlap(rect, context._footerLabels);
                        break;
                }

                // Only non-overlapping labels are registered, so later labels are tested only
                // against shown ones.
                if (!isOverlap)
                {
                    context._labels.push(rect);
                }

                l._setOverlap(isOverlap);
            }
        }

        private static bool _checkOverlap(_RectangleShape a, List<IRectangle> b)
        {
            var overlap = false;
            foreach (var rectOrBounds in b)
            {
                // A null entry throws rather than being skipped.
                if (rectOrBounds == null)
                {
                    throw new AssertError(ErrorCode.UnexpectedValue, rectOrBounds);
                }

                // Each IRectangle bound is rebuilt from its center point and size, e.g. left 10,
                // right 30, top 0, bottom 20 gives center (20, 10).
                if (_ShapeUtil._whetherIntersect(
                    a,
                    new _RectangleShape(
                        (rectOrBounds.left + rectOrBounds.right) / 2,
                        (rectOrBounds.top + rectOrBounds.bottom) / 2,
                        rectOrBounds.width,
                        rectOrBounds.height
                    )
                )) return true;
            }

            return overlap;
        }

        private static bool _checkOverlap(_RectangleShape a, List<_RectangleShape> b)
        {
            var overlap = false;
            foreach (var rect in b)
            {
                if (rect == null)
                {
                    throw new AssertError(ErrorCode.UnexpectedValue, rect);
                }

                if (_ShapeUtil._whetherIntersect(rect, a)) return true;
            }

            return overlap;
        }
    }
}
