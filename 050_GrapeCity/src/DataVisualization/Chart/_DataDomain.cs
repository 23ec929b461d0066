namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Represents domain class that implements the interface {{IDataDomain}}.
	/// </summary>
	public class _DataDomain : IDataDomain
	{
		/// <summary>
		/// Creates a new instance of the {{_DataDomain}} class.
		/// </summary>
		/// <param name="min">
		/// The smallest factor of the range.
		/// </param>
		/// <param name="max">
		/// The largest factor of the range.
		/// </param>
		public _DataDomain(double? min, double? max)
		{
			// Both bounds are stored as given, so null or NaN may reach readers; callers such as
			// the axis scale decide how to treat them.
			_min = min;
			_max = max;
		}

		/// <summary>
		/// Nullable so a missing bound can be told apart from a real value.
		/// </summary>
		private double? minValue;
        private double? maxValue;
		/// <summary>
		/// A property of double type, represents the minimum factor of the data that varies between
		/// the minimum and maximum values.
		/// </summary>
		public double? _min
		{
			get
			{
				return minValue;
			}
			set
			{
				minValue = value;
			}
		}

		/// <summary>
		/// A property of double type, represents the maximum factor of the data that varies between
		/// the minimum and maximum values.
		/// </summary>
		public double? _max
		{
			get
			{
				return maxValue;
			}
			set
			{
				maxValue = value;
			}
		}
	}
}
