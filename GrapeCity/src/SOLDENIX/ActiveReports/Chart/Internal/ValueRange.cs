/*
 * Produces an arithmetic sequence on demand as an IGridSource: index i yields start + step × i.
 * Nothing is stored, the offset is 0, and IsEmpty is always false.
 */
using System;

namespace GrapeCity.ActiveReports.Chart.Internal
{
    internal sealed class ValueRange : IGridSource
    {
        private double start;
        private double end;
        private double step;
        private int count;

        public ValueRange(double start, double end, double step)
        {
            // A zero step is rejected because the count divides by it.
            if (step == 0)
            {
                throw new ArgumentException(ResourceStringTable.GetResourceString(32408), ResourceStringTable.GetResourceString(32326));
            }

            this.start = start;
            this.end = end;
            this.step = step;
            // Count truncates toward zero: start 0, end 10, step 3 gives 1 + 3 = 4 values (0, 3,
            // 6, 9), so end is included only when it lands on a step. When end lies behind start
            // in the step's direction, the count can drop to zero or below.
            count = 1 + (int)((this.end - this.start) / this.step);
        }

        public ValueRange(double start, double end) : this(start, end, 1)
        {
        }

        public int Count
        {
            get
            {
                return count;
            }
        }

        public double this[int index]
        {
            get
            {
                // No bounds check here. IsRowHidden tells whether an index lies in 0..Count-1.
                return start + step * index;
            }
        }

        public int Offset
        {
            get
            {
                return 0;
            }
        }

        public bool IsRowHidden(int index)
        {
            return (0 > index) || !(index < Count);
        }

        public bool IsColumnHidden(int index)
        {
            // Columns and rows share the same out-of-range test, so only indexes outside the
            // sequence are hidden.
            return IsRowHidden(index);
        }

        public bool IsEmpty
        {
            get
            {
                return false;
            }
        }
    }
}
