/*
 * Spreads radial data labels apart so they overlap less. arountCircle puts each label into one of
 * four angle buckets, tags it with a position code, and records the largest label width and
 * height. Each bucket is then sorted by angle and walked in order. Every label is checked against
 * the labels before it in its bucket through smartMarkLabelY and smartMarkLabelX, which call the
 * label's _offsety for each intersection. A label is pushed outward by a radial offset when that
 * check fails, and then the buckets are joined and _sortLabels clears the overlap flag on runs of
 * intersecting labels.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SmartLabelManager
    {
        /// <summary>
        /// The radius, cx and cy parameters are not read here. A label whose angle is null, exactly
        /// 0, or at least _Utility._PI2 joins no bucket and is left out of the returned list,
        /// though its size still counts toward maxSize.
        /// </summary>
        public static List<IRadialSmartDataLabelView> arountCircle(List<IRadialSmartDataLabelView> labels, double radius, double cx, double cy)
        {
            IRadialSmartDataLabelView l;
            double? angle;
            ISize size;

            var maxSize = new Size(0, 0);
            var labelsQuadrant1 = new List<IRadialSmartDataLabelView>();
            var labelsQuadrant2 = new List<IRadialSmartDataLabelView>();
            var labelsQuadrant3 = new List<IRadialSmartDataLabelView>();
            var labelsQuadrant4 = new List<IRadialSmartDataLabelView>();

            foreach (var label in labels)
            {
                l = label;

                angle = l._getAngle();

                // Angles are in radians, split at multiples of π/2. The first range excludes 0, so
                // an angle of 0 falls through every branch. The position codes and bucket numbers
                // do not follow angle order: (0, π/2) gets 4, [π/2, π) gets 3, [π, 1.5π) gets 1
                // and the last range gets 2.
                if (angle > 0 && angle < Math.PI * 0.5)
                {
                    l._setPosition(4);
                    labelsQuadrant4.push(l);
                }
                else if (angle >= 0.5 * Math.PI && angle < Math.PI)
                {
                    l._setPosition(3);
                    labelsQuadrant3.push(l);
                }
                else if (angle >= Math.PI && angle < Math.PI * 1.5)
                {
                    l._setPosition(1);
                    labelsQuadrant1.push(l);
                }
                else if (angle >= Math.PI * 1.5 && angle < _Utility._PI2)
                {
                    l._setPosition(2);
                    labelsQuadrant2.push(l);
                }

                // Width and height maxima are tracked separately, so maxSize may combine
                // dimensions taken from two different labels.
                size = l._rectangle().size;

                if (size.width > maxSize.width)
                {
                    maxSize.width = size.width;
                }
                if (size.height > maxSize.height)
                {
                    maxSize.height = size.height;
                }
            }

            // This is the extra radial distance used to push a clashing label outward. With a
            // widest label of 50 and a tallest of 30, offset is sqrt(2500 - 900) = 40. It is 0
            // when the maximum width does not exceed the maximum height, and shifting then adds
            // nothing.
            var offset = maxSize.width > maxSize.height ? Math.sqrt(maxSize.width * maxSize.width - maxSize.height * maxSize.height) : 0d;

            shiftLabelsQ1(labelsQuadrant1, offset);
            shiftLabelsQ2(labelsQuadrant2, offset);
            shiftLabelsQ3(labelsQuadrant3, offset);
            shiftLabelsQ4(labelsQuadrant4, offset);

            // Buckets are joined in the order 1, 3, 2, 4, and each keeps the angle order its shift
            // method sorted it into.
            List<IRadialSmartDataLabelView> result = labelsQuadrant1.concat(labelsQuadrant3, labelsQuadrant2, labelsQuadrant4);

            // _sortLabels reorders nothing; it only clears overlap flags.
            _sortLabels(result);

            return result;
        }

        /// <summary>
        /// For each visible label, this walks forward from that label's own index and calls
        /// _setOverlap(false) on each entry whose rectangle intersects it. It stops at the first
        /// null or non-intersecting entry. Hidden labels never start a walk, but an earlier visible
        /// one can still clear them, and the worst case is quadratic in the list length.
        /// </summary>
        private static void _sortLabels(List<IRadialSmartDataLabelView> labels)
        {
            var count = labels.Count;
            var cursor = 0;
            var cursorA = default(IRadialSmartDataLabelView);
            var order = 0;
            var cursorOrder = default(IRadialSmartDataLabelView);

            while (true)
            {
                if (cursor < count)
                {
                    cursorA = labels.get(cursor);
                }
                else
                {
                    break;
                }

                if (cursorA == null || !cursorA._isVisible())
                {
                    cursor++;
                    continue;
                }

                order = cursor;
                while (true)
                {
                    if (order < count)
                    {
                        cursorOrder = labels.get(order);
                    }
                    else
                    {
                        break;
                    }

                    if (cursorOrder == null)
                    {
                        break;
                    }

                    // The walk stops at the first neighbour that does not touch cursorA, so an
                    // intersecting label that lies beyond such a gap is not cleared by this walk.
                    if (!cursorOrder._rectangle().intersectsWith(cursorA._rectangle()))
                    {
                        break;
                    }

                    cursorOrder._setOverlap(false);
                    order++;
                }

                cursor++;
            }
        }

        /// <summary>
        /// Tests smartLabel against each label in the given list. For each intersection it passes
        /// the other label's top minus smartLabel's bottom to _offsety, so a top of 100 and a
        /// bottom of 110 give -10. It returns false as soon as _offsety returns false, and true if
        /// every intersection was accepted or there were none. smartLabel's rectangle is read again
        /// for each label rather than cached.
        /// </summary>
        private static bool smartMarkLabelY(List<IRadialSmartDataLabelView> labels, IRadialSmartDataLabelView smartLabel)
        {
            foreach (var label in labels)
            {
                if (label._rectangle().intersectsWith(smartLabel._rectangle()))
                {
                    double offsety = label._rectangle().top - smartLabel._rectangle().bottom;
                    if (smartLabel._offsety(offsety, true))
                        continue;
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Runs the same loop as smartMarkLabelY and calls the same _offsety. The gap passed is the
        /// other label's bottom minus smartLabel's top, so a bottom of 110 and a top of 100 give
        /// 10.
        /// </summary>
        private static bool smartMarkLabelX(List<IRadialSmartDataLabelView> labels, IRadialSmartDataLabelView smartLabel)
        {
            foreach (var label in labels)
            {
                if (label._rectangle().intersectsWith(smartLabel._rectangle()))
                {
                    double offsetx = label._rectangle().bottom - smartLabel._rectangle().top;
                    if (smartLabel._offsety(offsetx, true))
                        continue;
                    return false;
                }
            }
            return true;
        }

        private static void shiftLabelsQ1(List<IRadialSmartDataLabelView> labels, double shift)
        {
            // Sorts in ascending angle order, with a null angle counting as 0. The comparator
            // returns the raw difference of the two angles.
            labels.sort((a, b) =>
            {
                double startA;
                double startB;

                if (a._getAngle() != null)
                {
                    startA = a._getAngle().Value;
                }
                else
                {
                    startA = 0d;
                }

                if (b._getAngle() != null)
                {
                    startB = b._getAngle().Value;
                }
                else
                {
                    startB = 0d;
                }

                return startA - startB;
            });

            var count = labels.Count;
            var order = 0;
            IRadialSmartDataLabelView cursor;
            double? offset;

            while (true)
            {
                if (order < count)
                {
                    cursor = labels.get(order);
                }
                else
                {
                    break;
                }

                // Only labels earlier in the sorted order are compared, so the first label is
                // never moved and each later one is adjusted around those already handled.
                if (smartMarkLabelY(labels.slice(0, order), cursor))
                {
                    order++;
                    continue;
                }

                offset = cursor._getOffset();
                // When the first check fails, the label's radial offset grows by shift scaled by
                // |sin(angle)|, with a null offset counting as 0. With shift 40 and angle 7π/6,
                // sin is -0.5, so 20 is added. The follow-up check's result is ignored, and the
                // loop advances either way.
                cursor._setOffset((offset ?? 0d) + shift * Math.abs(Math.sin(cursor._getAngle())));
                smartMarkLabelX(labels.slice(0, order), cursor);

                order++;
            }
        }
        /// <summary>
        /// Follows the same procedure as shiftLabelsQ1, but labels are processed in descending
        /// angle order.
        /// </summary>
        private static void shiftLabelsQ2(List<IRadialSmartDataLabelView> labels, double shift)
        {
            int count = default;
            var order = 0;
            IRadialSmartDataLabelView cursorA;
            var offset = default(double?);

            labels.sort((a, b) =>
            {
                double startA;
                double startB;

                if (a._getAngle().HasValue)
                {
                    startA = a._getAngle().Value;
                }
                else
                {
                    startA = 0d;
                }

                if (b._getAngle().HasValue)
                {
                    startB = b._getAngle().Value;
                }
                else
                {
                    startB = 0d;
                }

                return startB - startA;
            });

            count = labels.Count;
            order = 0;
            while (true)
            {
                if (order < count)
                {
                    cursorA = labels.get(order);
                }
                else
                {
                    break;
                }

                if (smartMarkLabelY(labels.slice(0, order), cursorA))
                {
                    order++;
                    continue;
                }

                offset = cursorA._getOffset();
                cursorA._setOffset((offset ?? 0d) + shift * Math.abs(Math.sin(cursorA._getAngle())));
                smartMarkLabelX(labels.slice(0, order), cursorA);

                order++;
            }
        }
        /// <summary>
        /// Uses descending angle order like shiftLabelsQ2. The first test is smartMarkLabelX, and
        /// after the offset grows, smartMarkLabelY is the follow-up.
        /// </summary>
        private static void shiftLabelsQ3(List<IRadialSmartDataLabelView> labels, double shift)
        {
            int count = default;
            var order = 0;
            IRadialSmartDataLabelView cursorA = default;
            var offset = default(double?);

            labels.sort((a, b) =>
            {
                double startA;
                double startB;

                if (a._getAngle().HasValue)
                {
                    startA = a._getAngle().Value;
                }
                else
                {
                    startA = 0d;
                }

                if (b._getAngle().HasValue)
                {
                    startB = b._getAngle().Value;
                }
                else
                {
                    startB = 0d;
                }

                return startB - startA;
            });

            count = labels.Count;
            order = 0;
            while (true)
            {
                if (order < count)
                {
                    cursorA = labels.get(order);
                }
                else
                {
                    break;
                }

                if (smartMarkLabelX(labels.slice(0, order), cursorA))
                {
                    order++;
                    continue;
                }

                offset = cursorA._getOffset();
                cursorA._setOffset((offset ?? 0d) + shift * Math.abs(Math.sin(cursorA._getAngle())));
                smartMarkLabelY(labels.slice(0, order), cursorA);

                order++;
            }
        }
        /// <summary>
        /// Uses ascending angle order like shiftLabelsQ1, with the X test first and the Y test as
        /// the follow-up, as in shiftLabelsQ3.
        /// </summary>
        private static void shiftLabelsQ4(List<IRadialSmartDataLabelView> labels, double shift)
        {
            int count = default;
            var order = 0;
            IRadialSmartDataLabelView cursorA;
            var offset = default(double?);

            labels.sort((a, b) =>
            {
                // A null angle counts as 0 here as well.
                var startA = ((a._getAngle() != null) ? a._getAngle().Value : 0);
                var startB = ((b._getAngle() != null) ? b._getAngle().Value : 0);
                return (startA - startB);
            });

            count = labels.Count;
            order = 0;
            while (true)
            {
                if (order < count)
                {
                    cursorA = labels.get(order);
                }
                else
                {
                    break;
                }

                if (smartMarkLabelX(labels.slice(0, order), cursorA))
                {
                    order++;
                    continue;
                }

                offset = cursorA._getOffset();
                cursorA._setOffset((offset ?? 0d) + shift * Math.abs(Math.sin(cursorA._getAngle())));
                smartMarkLabelY(labels.slice(0, order), cursorA);

                order++;
            }
        }
    }
}
