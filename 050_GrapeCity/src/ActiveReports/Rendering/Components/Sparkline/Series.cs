using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Rendering.Components.Sparkline
{
	/// <summary>
	/// Represents a collection of values the sparkline component is filled of.
	/// </summary>
	public sealed class Series
	{
		private readonly SeriesStatistics _statistics;
		private List<double> _values;

		/// <summary>
		/// The "Value" property name is used to initialize values of a Sparkline prototype.
		/// </summary>
		public const string ValuePropertyName = "sparkline:Value";

		private Series()
		{
			_statistics = new SeriesStatistics();
		}

		/// <summary>
		/// Reads one value per member of the first grouping level only. Members without the value
		/// property are skipped, so Count can be lower than the member count.
		/// </summary>
		internal static Series Create(DataGroupingCollection dataGrouping)
		{
			if (dataGrouping == null)
				throw new ArgumentNullException("dataGrouping");
			// An empty grouping collection is rejected, because the first level is indexed
			// directly.
			if (dataGrouping.Count <= 0)
				throw new ArgumentException("DataGrouping should contain at least one DataMember.", nameof(dataGrouping));

			// use only the first level grouping.
			var rootGroup = dataGrouping[0];
			var result = new Series();
			result._values = new List<double>(rootGroup.Count);

			foreach (DataMember dataMember in rootGroup)
			{
				if (ReadValue(dataMember, out var value))
				{
					result.Statistics.Accumulate(value);
					result._values.Add(value);
				}
			}

			return result;
		}

		/// <summary>
		/// Creates a new instance of the data series from dummy values.
		/// </summary>
		/// <param name="dummyValues">An array supposed to be values of the data series.</param>
		/// <returns>A new instance of the data series.</returns>
		public static Series Create(double[] dummyValues)
		{
			if (dummyValues == null)
				throw new ArgumentNullException(nameof(dummyValues));

			var result = new Series();
			// The values are copied, so later changes to the array do not affect the series.
			result._values = new List<double>(dummyValues);

			// Accumulate statistics
			for (int i = 0; i < dummyValues.Length; i++)
			{
				result.Statistics.Accumulate(dummyValues[i]);
			}

			return result;
		}

		private static bool ReadValue(DataMember dataMember, out double value)
		{
			if (dataMember == null)
				throw new ArgumentNullException("dataMember");

			// Returns false with value 0 when the property is missing. A present property is
			// converted, and the result is accepted whatever it is.
			value = 0;
			CustomProperty valueCustomProp = dataMember.CustomProperties[ValuePropertyName];
			if (valueCustomProp != null)
			{
				value = ConvertNumber.ToDouble(valueCustomProp.Value);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Gets a value at the specified index from the collection.
		/// </summary>
		/// <param name="index">A zero-based Index.</param>
		/// <returns>The value at the specified index.</returns>
		public double this[int index]
		{
			get { return _values[index]; }
		}

		/// <summary>
		/// Gets the number of values in the data series.
		/// </summary>
		public int Count
		{
			// Count comes from the statistics. It matches the list because every stored value is
			// accumulated exactly once.
			get { return Statistics.Count; }
		}

		/// <summary>
		/// Gets the statistical information about the data series.
		/// </summary>
		public SeriesStatistics Statistics
		{
			get { return _statistics; }
		}
	}
}
