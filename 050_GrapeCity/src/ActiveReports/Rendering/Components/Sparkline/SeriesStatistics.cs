using System;

namespace GrapeCity.ActiveReports.Rendering.Components.Sparkline
{
	/// <summary>
	/// Provides statistical information about data series.
	/// </summary>
	public sealed class SeriesStatistics
	{
		/// <summary>
		/// With no values, Min stays +Infinity, Max stays -Infinity, and Sum stays 0.
		/// </summary>
		private int _count;
		private double _min;
		private double _max;
		private double _sum;

		internal SeriesStatistics()
		{
			_count = 0;
			_min = Double.PositiveInfinity;
			_max = Double.NegativeInfinity;
			_sum = 0;
		}

		/// <summary>
		/// Accumulates min and max values, as well as the number of values.
		/// Is executed in loop by data series during data collection initialization.
		/// </summary>
		/// <param name="value">Value being accumulated.</param>
		public void Accumulate(double value)
		{
			_count++;
			// The infinity check makes the first value set both Min and Max. For 4 then 1, Min is
			// 1, Max is 4, and Sum is 5.
			if (Double.IsPositiveInfinity(_min) || value < _min)
				_min = value;
			if (Double.IsNegativeInfinity(_max) || value > _max)
				_max = value;

			_sum += value;
		}

		/// <summary>
		/// Gets the number of values in the data series.
		/// </summary>
		public int Count
		{
			get { return _count; }
		}

		/// <summary>
		/// Gets the min value in the data series.
		/// </summary>
		public double Min
		{
			get { return _min; }
		}

		/// <summary>
		/// Gets the max value in the data series.
		/// </summary>
		public double Max
		{
			get { return _max; }
		}

		/// <summary>
		/// Gets the sum of all values in the data series.
		/// </summary>
		public double Sum
		{
			get { return _sum; }
		}
	}
}
