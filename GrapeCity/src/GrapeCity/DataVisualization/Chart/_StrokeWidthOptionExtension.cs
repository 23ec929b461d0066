/*
 * Compares two stroke width options side by side. The same reference, including two nulls, counts
 * as equal, and exactly one null counts as unequal. Otherwise left, top, right and bottom must all
 * match, and the checks stop at the first mismatch.
 */
using GrapeCity.DataVisualization.Options;

namespace GrapeCity.DataVisualization.Chart {
    public class _StrokeWidthOptionExtension {
        public static bool _equalsStrokeWidthOption(IStrokeWidthOption value1, IStrokeWidthOption value2) {
            if (value1 == value2) {
                return true;
            }

            if (value1 == null) {
                return false;
            }

            if (value2 == null) {
                return false;
            }

            if (value1.left != value2.left) {
                return false;
            }

            if (value1.top != value2.top) {
                return false;
            }

            if (value1.right != value2.right) {
                return false;
            }

            return value1.bottom == value2.bottom;
        }
    }
}
