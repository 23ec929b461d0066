/*
 * Lays out radial data labels around a circle so that fewer of them overlap. arountCircle sorts
 * each label into one of four angle quadrants, gives it a position code, and records the largest
 * label width and height. Each quadrant list is then sorted by angle and walked in order. Each
 * label is shifted vertically away from the earlier labels of its own quadrant through overlayUp
 * or overlayDown, and it gets an extra offset when the first shift is refused. The quadrant lists
 * are then joined, and overlay clears the overlap flag on runs of neighbouring labels that
 * intersect a visible one.
 */
using System.Collections.Generic;
using System.Linq;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _SmartLabelManager
    {
        public static List<IRadialSmartDataLabelView> arountCircle(List<IRadialSmartDataLabelView> labels, double radius, double cx, double cy)
        {
            ISize maxSize = new Size(0, 0);
            List<IRadialSmartDataLabelView> top = new List<IRadialSmartDataLabelView>(), right = new List<IRadialSmartDataLabelView>(), bottom = new List<IRadialSmartDataLabelView>(), left = new List<IRadialSmartDataLabelView>();
            IRadialSmartDataLabelView label;
            double? angle;
            ISize size;
            // Angles are in radians. A label with a null angle, an angle of exactly 0, or an angle
            // at or above _Utility._PI2 joins no quadrant and is absent from the returned list,
            // yet its size still counts toward maxSize.
            foreach (var lobj in labels)
            {
                label = lobj;
                angle = label._getAngle();
                if (angle != null && angle.Value > 0 && angle.Value < 0.5 * Math.PI)
                {
                    label._setPosition(4);
                    left.push(label);
                }
                else if (angle != null && angle.Value >= 0.5 * Math.PI && angle.Value < Math.PI)
                {
                    label._setPosition(3);
                    bottom.push(label);
                }
                else if (angle != null && angle.Value >= Math.PI && angle.Value < 1.5 * Math.PI)
                {
                    label._setPosition(1);
                    top.push(label);
                }
                else if (angle != null && angle.Value >= 1.5 * Math.PI && angle.Value < _Utility._PI2)
                {
                    label._setPosition(2);
                    right.push(label);
                }
                size = label._rectangle().size;
                if (size.width > maxSize.width)
                {
                    maxSize.width = size.width;
                }
                if (size.height > maxSize.height)
                {
                    maxSize.height = size.height;
                }
            }

            // The extra push is sqrt(w² − h²) of the largest width and largest height, which may
            // come from different labels. For example, w=50 and h=30 give 40. When the largest
            // height is at least the largest width it is 0, so a refused shift adds nothing.
            var distSum = maxSize.width > maxSize.height ? Math.sqrt(maxSize.width * maxSize.width - maxSize.height * maxSize.height) : 0d;
            localCheck(top, distSum);
            leftCheck(bottom, distSum);
            rightCheck(right, distSum);
            bottomCheck(left, distSum);
            // The checks sorted these lists in place, so the result keeps that order: the π..1.5π
            // quadrant, then π/2..π, then 1.5π..2π, then 0..π/2.
            var labelsNew = top.concat(bottom, right, left);
            overlay(labelsNew);
            return labelsNew;
        }
        /// <summary>
        /// For each visible label, walks forward and calls _setOverlap(false) on each label up to
        /// the first one that is null or does not intersect it. Only contiguous runs in list order
        /// are examined.
        /// </summary>
        static void overlay(List<IRadialSmartDataLabelView> arr)
        {
            IRadialSmartDataLabelView a;
            int j;
            IRadialSmartDataLabelView b;
            double length = arr.Count;
            int i = 0;
			
			for (; i < length; i++) {
				a = arr.get(i);
				if (a == null) continue;
				if (a._isVisible()) {
				// Starting at j = i puts a itself in the run.
				for (j = i; j < length; j ++) {
				   b = arr.get(j);
				   if (b == null) break;
				   if (!b._rectangle().intersectsWith(a._rectangle()))
				   {
					 break;
				   }
				   b._setOverlap(false);
				}
				}

			}
        }
        /// <summary>
        /// For each item intersecting b, asks b through _offsety to shift by item's top minus b's
        /// bottom. Returns false as soon as one shift is refused, and true otherwise, including for
        /// an empty list. Rectangles are read again on each pass, so later items are tested against
        /// b's moved position.
        /// </summary>
        static bool overlayDown(List<IRadialSmartDataLabelView> a, IRadialSmartDataLabelView b)
        {
            IRadialSmartDataLabelView item;
            double maxOffset;
            foreach (var item_obj in a)
            {
                item = item_obj;
                if (item._rectangle().intersectsWith(b._rectangle()))
                {
                    maxOffset = item._rectangle().top - b._rectangle().bottom;
                    if (b._offsety(maxOffset, true) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Mirror of overlayDown that uses item's bottom minus b's top as the shift.
        /// </summary>
        static bool overlayUp(List<IRadialSmartDataLabelView> a, IRadialSmartDataLabelView b)
        {
            IRadialSmartDataLabelView item;
            double maxOffset;
            foreach (var item_obj in a)
            {
                item = item_obj;
                if (item._rectangle().intersectsWith(b._rectangle()))
                {
                    maxOffset = item._rectangle().bottom - b._rectangle().top;
                    if (b._offsety(maxOffset, true) == false)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Sorts by descending angle, then tries overlayUp for each label against all earlier ones.
        /// The first label meets an empty slice, which returns true, so it is left in place.
        /// </summary>
        static void leftCheck(List<IRadialSmartDataLabelView> a, double handleOffset)
        {
            a.sort((x, y) => (y._getAngle() ?? 0d) - (x._getAngle() ?? 0d));
            int length = a.Count,
            i = 0;
            IRadialSmartDataLabelView labelView;
            double nextOffset;
			
			for (; i < length; i++) {
				
				labelView = a.get(i);
				if (overlayUp(a.slice(0, i), labelView)) {
				continue;
				}

				nextOffset = labelView._getOffset() ?? 0d;

				// When the shift is refused, the offset grows by handleOffset × |sin angle|; for
				// example, 40 at angle 7π/6 adds 20. The opposite shift is then tried and its
				// result is ignored.
				labelView._setOffset(nextOffset 
				+ handleOffset * Math.abs(Math.sin(labelView._getAngle())));

				overlayDown(a.slice(0, i), labelView);

			}
        }
        /// <summary>
        /// Same walk as leftCheck with descending angles, but it tries overlayDown first and
        /// overlayUp after the offset grows.
        /// </summary>
        static void rightCheck(List<IRadialSmartDataLabelView> a, double handleOffset)
        {
            a.sort((x, y) => (y._getAngle() ?? 0d) - (x._getAngle() ?? 0d));
            int length = a.Count,
            i = 0;
            IRadialSmartDataLabelView labelView;
            double nextOffset;
			
			for (; i < length; i++) {
				
				labelView = a.get(i);
				if (overlayDown(a.slice(0, i), labelView)) {
				continue;
				}

				nextOffset = labelView._getOffset() ?? 0d;

				labelView._setOffset(nextOffset 
				+ handleOffset * Math.abs(Math.sin(labelView._getAngle())));

				overlayUp(a.slice(0, i), labelView);

			}
        }
        /// <summary>
        /// Same as leftCheck, with overlayUp first, but sorted by ascending angle.
        /// </summary>
        static void bottomCheck(List<IRadialSmartDataLabelView> a, double handleOffset)
        {
            a.sort((x, y) => (x._getAngle() ?? 0d) - (y._getAngle() ?? 0d));
            int length = a.Count,
            i = 0;
            IRadialSmartDataLabelView labelView;
            double nextOffset;
			
			for (; i < length; i++) {
				
				labelView = a.get(i);
				if (overlayUp(a.slice(0, i), labelView)) {
				continue;
				}

				nextOffset = labelView._getOffset() ?? 0d;

				labelView._setOffset(nextOffset 
				+ handleOffset * Math.abs(Math.sin(labelView._getAngle())));

				overlayDown(a.slice(0, i), labelView);

			}
        }
        /// <summary>
        /// Sorts by ascending angle, tries overlayDown first, and tries overlayUp after the offset
        /// grows.
        /// </summary>
        static void localCheck(List<IRadialSmartDataLabelView> a, double handleOffset)
        {
            a.sort((x, y) => (x._getAngle() ?? 0d) - (y._getAngle() ?? 0d));
            int length = a.Count,
            i = 0;
            IRadialSmartDataLabelView labelView;
            double nextOffset;
			
			for (; i < length; i++) {
				
				labelView = a.get(i);
				if (overlayDown(a.slice(0, i), labelView)) {
				continue;
				}

				nextOffset = labelView._getOffset() ?? 0d;

				labelView._setOffset(nextOffset 
				+ handleOffset * Math.abs(Math.sin(labelView._getAngle())));

				overlayUp(a.slice(0, i), labelView);

			}
		}
	}
}
