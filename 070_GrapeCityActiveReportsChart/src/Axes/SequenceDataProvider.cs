/*
 * Produces an arithmetic sequence start, start+step, and so on up to end, computed on demand from
 * the index; a zero step is rejected in the constructor.
 */
using System;

namespace GrapeCity.ActiveReports.Chart.Axes {
    internal sealed class SequenceDataProvider : IIndexedList {
        private double startPoint;
        private double endPoint;
        private double stepPoint;

		private SequenceDataProvider() :base()
		{
		}

        public SequenceDataProvider(double start, double end, double step) :base()
		{
            if (step == 0) {
                throw new ArgumentException("value shouldn't be equal to 0", "step");
            }

            startPoint = start;
            endPoint = end;
            stepPoint = step;
        }

        /// <summary>
        /// Rounding to 10 decimals absorbs floating error: 0 to 0.3 step 0.1 gives
        /// 2.9999999999999996, rounds to 3, so Count is 4; a ratio of 2.5 truncates to 2, giving 3.
        /// </summary>
        public int Count {
            get { return 1 + (int)Math.Round((endPoint - startPoint) / stepPoint, 10); }
        }

        public object this[int index] {
            get { return startPoint + stepPoint * index; }
        }
    }
}
