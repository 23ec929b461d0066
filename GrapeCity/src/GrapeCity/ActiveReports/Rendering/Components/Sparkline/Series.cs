using System;
using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Rendering.Tools;

namespace GrapeCity.ActiveReports.Rendering.Components.Sparkline
{
    /// <summary>
    /// Represents the series of values to be used for graphical representation on sparkline chart.
    /// </summary>
    public sealed class Series
    {
        /// <summary>
        /// Element name for value in Sparkline Chart item definition
        /// </summary>
        public const string ValuePropertyName = "sparkline:Value";

        private readonly SeriesStatistics _statistics;
        private List<double> _values;

        /// <summary>
        /// Only the Create factories build a Series, so _values and the statistics always fill
        /// together.
        /// </summary>
        private Series()
        {
            _statistics = new SeriesStatistics();
        }

        internal static Series Create(DataGroupingCollection dataGrouping)
        {
            if (dataGrouping == null)
            {
                throw new ArgumentNullException("dataGrouping");
            }
            else if (dataGrouping.Count <= 0)
            {
                throw new ArgumentException("DataGrouping should contain at least one DataMember.", "dataGrouping");
            }

            Series series = new Series();
            // Only the first grouping is read; any other groupings are ignored.
            series._values = new List<double>(dataGrouping[0].Count);
            foreach (DataMember dataMember in dataGrouping[0])
            {
                double value;
                // Members without a value property are skipped, so Count can be smaller than the
                // member count and indexes shift down.
                if (ReadValue(dataMember, out value))
                {
                    series.Statistics.Accumulate(value);
                    series._values.Add(value);
                }
            }
            return series;
        }

        /// <summary>
        /// Creates a series from the specified values.
        /// </summary>
        /// <param name="dummyValues">Values to set the Series with.</param>
        /// <returns>Series instance.</returns>
        public static Series Create(double[] dummyValues)
        {
            if (dummyValues == null)
            {
                throw new ArgumentNullException("dummyValues");
            }

            Series series = new Series();
            // Copies the array into a list; statistics are built from the same values, so Count
            // matches _values.Count.
            series._values = new List<double>(dummyValues);

            for (int i = 0; i < dummyValues.Length; i++)
            {
                series.Statistics.Accumulate(dummyValues[i]);
            }

            return series;
        }

        private static bool ReadValue(DataMember dataMember, out double value)
        {
            if (dataMember == null)
            {
                throw new ArgumentNullException("dataMember");
            }

            // Out value is 0.0 when the property is absent and the method returns false.
            value = 0.0;

            var property = dataMember.CustomProperties[ValuePropertyName];
            if (property != null)
            {
                // Throws ArgumentNullException for a null member; otherwise a present property
                // always counts as a value, whatever ConvertNumber returns.
                value = ConvertNumber.ToDouble(property.Value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns value at the specified index inside the <see cref="Series"/>.
        /// </summary>
        /// <param name="index">Value's index.</param>
        /// <returns>Numeric value.</returns>
        public double this[int index]
        {
            get
            {
                return _values[index];
            }
        }

        /// <summary>
        /// Gets amount of values inside the series.
        /// </summary>
        public int Count
        {
            get
            {
                // Count comes from the statistics and stays equal to the list length, because both
                // factories add each value to both.
                return Statistics.Count;
            }
        }

        /// <summary>
        /// Gets series statistics numbers like average, minimum, maximum.
        /// </summary>
        public SeriesStatistics Statistics
        {
            get
            {
                return _statistics;
            }
        }
    }
}
