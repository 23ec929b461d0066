/*
 * Supplies one fixed value as a one-item list; the indexer ignores its argument, so every row of a
 * series reads that same value.
 */
using System;

namespace GrapeCity.ActiveReports.Chart.Axes {
    internal sealed class ConstantDataProvider : IIndexedList {
        private Object value;

		private ConstantDataProvider() :base()
		{
		}

        public ConstantDataProvider(object value) :base()
		{
            this.value = value;
        }

        public int Count {
            get { return 1; }
        }

        public object this[int index] {
            get { return value; }
        }
    }
}
