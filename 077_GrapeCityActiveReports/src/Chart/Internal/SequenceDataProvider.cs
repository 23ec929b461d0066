/*
 * Yields start + step × index. Count rounds to 10 decimals first, so (1 − 0) / 0.1 =
 * 9.999999999999998 becomes 10, giving 11 values.
 */
using System;

namespace GrapeCity.ActiveReports.Chart.Internal
{
	internal sealed class SequenceDataProvider : IDataCollection
	{
		private double start;
		private double end;
		private double step;

		private SequenceDataProvider()
		{
		}
		public SequenceDataProvider(double start, double end, double step)
		{
			if (step == 0.0)
			{
				throw new ArgumentException("value shouldn't be equal to 0", "step");
			}
			this.start = start;
			this.end = end;
			this.step = step;
		}

		public int Count
		{
			get
			{
				return 1 + (int)Math.Round((this.end - this.start) / this.step, 10);
			}
		}

		public object this[int index]
		{
			get
			{
				return this.start + this.step * (double)index;
			}
		}
	}
}
