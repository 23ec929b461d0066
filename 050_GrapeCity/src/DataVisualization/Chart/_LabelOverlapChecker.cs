/*
 * Decides, label by label, whether each visible label view overlaps something, and sets that flag
 * on the view. The rectangle of each label that does not overlap is added to the context's
 * _labels. Later labels in the same list, and in later calls sharing the context, are then tested
 * against it, so earlier labels take precedence. The overlapping mode picks which rectangle lists
 * from the context are searched.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart
{
    ///<summary>
    ///StandardName: _LabelOverlapChecker
    ///</summary>
    public class _LabelOverlapChecker
    {
        ///<summary>
        ///StandardName: _checkOverlap
        ///</summary>
        public static void _checkOverlap<T>(IRenderContext context, List<T> labels, OverlappingLabels overlappingLabels) where T : IOverlapLabelView
        {
            foreach (var w in labels)
            {
                var shape = w._shape();
                // Views with no shape or that are hidden get a false flag and are never
                // registered, so they cannot block later labels.
                if (shape == null || !w._isVisible())
                {
                    w._setOverlap(false);
                    continue;
                }

                var rectangleShape = shape as _RectangleShape;
                // A shape that is not a _RectangleShape is neither registered nor given a new
                // overlap flag.
                if (rectangleShape == null)
                {
                    continue;
                }

                var overlapped = false;

                switch (overlappingLabels)
                {
                    // With Show the flag stays false, so every rectangular label is still
                    // registered in _labels.
                    case OverlappingLabels.Show:
                        break;
                    case OverlappingLabels.Hide:
                    case OverlappingLabels.Auto:
                        overlapped = _isOverlappingAny(rectangleShape, context._labels);
                        break;
                    // HideAll also tests against axis, legend, header and footer label rectangles,
                    // stopping at the first list that reports an intersection.
                    case OverlappingLabels.HideAll:
                        overlapped = _isOverlappingAny(rectangleShape, context._labels)
                            || _isOverlappingAny(rectangleShape, context._axisLabels)
                            || _isOverlappingAny(rectangleShape, context._legendsLabels)
                            || _isOverlappingAny(rectangleShape, context._headerLabels)
                            || _isOverlappingAny(rectangleShape, context._footerLabels);
                        break;
                }

                if (!overlapped)
                {
                    // For example, if labels A and B intersect and A comes first, A is registered
                    // and B is then found to overlap A.
                    context._labels.Add(rectangleShape);
                }

                w._setOverlap(overlapped);
            }
        }

        /// <summary>
        /// Returns true at the first intersecting rectangle; a null entry throws an AssertError
        /// instead of being skipped.
        /// </summary>
        private static bool _isOverlappingAny(_RectangleShape shape, List<IRectangle> rectangles)
        {
            foreach (var rectangle in rectangles)
            {
                if (rectangle == null)
                {
                    throw new AssertError(ErrorCode.UnexpectedValue, new object[] { rectangle });
                }

                // The rectangle is rebuilt from its centre, so left 10 and right 30 give a centre
                // x of 20.
                var other = new _RectangleShape((rectangle.left + rectangle.right) / 2d, (rectangle.top + rectangle.bottom) / 2d, rectangle.width, rectangle.height, 0d);
                if (_ShapeUtil._whetherIntersect(shape, other))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same search as the overload above, but over shapes already built, so no conversion is
        /// needed.
        /// </summary>
        private static bool _isOverlappingAny(_RectangleShape shape, List<_RectangleShape> shapes)
        {
            foreach (var other in shapes)
            {
                if (other == null)
                {
                    throw new AssertError(ErrorCode.UnexpectedValue, new object[] { other });
                }

                if (_ShapeUtil._whetherIntersect(other, shape))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
