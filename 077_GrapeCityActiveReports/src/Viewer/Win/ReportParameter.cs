using GrapeCity.Viewer.Common;
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Viewer.Win
{
    /// <summary>
    /// The class which uses to store a report parameter.
    /// </summary>
    public sealed class ReportParameter : IParameter
    {
        private readonly string _name;
        /// <summary>
        /// The list is never null, so Values is always enumerable. With no values given it is
        /// empty.
        /// </summary>
        private readonly List<object> _values = new List<object>();

        /// <summary>
        /// Constructs a <see cref="ReportParameter"/> with a specified parameter name and parameter value.
        /// </summary>
        /// <param name="name">The parameter name.</param>
        /// <param name="value">the parameter value.</param>
        public ReportParameter(string name, object value)
        {
            _name = name;
            // Always adds exactly one entry, even when value is null.
            _values.Add(value);
        }

        /// <summary>
        /// Constructs a <see cref="ReportParameter"/> with a parameter name and parameter values.
        /// </summary>
        /// <param name="name">The parameter name. </param>
        /// <param name="values">The initial parameter values.</param>
        public ReportParameter(string name, ICollection<object> values)
        {
            _name = name;
            // A null or empty collection leaves the values empty, unlike the single-value
            // constructor. The items are copied, so later changes to the passed collection are not
            // seen.
            if (values != null && values.Count > 0)
                _values.AddRange(values);
        }

        /// <summary>
        /// Constructs a <see cref="ReportParameter"/> with a specified parameter name.
        /// </summary>
        /// <param name="name">The parameter name.</param>
        public ReportParameter(string name)
        {
            // No values, so Values enumerates nothing.
            _name = name;
        }

        /// <summary>
        /// Get the parameter name. 
        /// </summary>
        public string Name { get => _name; }

        /// <summary>
        /// Get the parameter values.
        /// </summary>
        public IEnumerable<object> Values { get => _values; }
    }
}
