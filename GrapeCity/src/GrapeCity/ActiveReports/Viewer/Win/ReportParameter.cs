using System.Collections.Generic;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Viewer.Common;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Viewer.Win
{
/// <summary>
    /// Provides a way to set report parameters for SectionReports and and some of PageReports.
    /// </summary>
    public sealed class ReportParameter : IParameter
    {
        private readonly string _name;
        private readonly List<object> _values = new List<object>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportParameter"/> class with the specified name and value.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="value">The value of the parameter.</param>
        public ReportParameter(string name, object value)
        {
            _name = name;
            // This always adds one entry, even for a null value, so Values then holds a single
            // null.
            _values.Add(value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportParameter"/> class with the specified name and values.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="values">The values of the parameter.</param>
        public ReportParameter(string name, ICollection<object> values)
        {
            _name = name;
            // A null or empty collection leaves Values empty. This differs from the single-value
            // constructor, which stores a null.
            if (values != null && values.Count > 0)
                _values.AddRange(values);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportParameter"/> class with the specified name.
        /// </summary>
        /// <param name="name">The name of the parameter.</param>
        public ReportParameter(string name)
        {
            // Values stays empty. The name is not checked, so null is accepted.
            _name = name;
        }

        /// <summary>
        /// Gets the name of the parameter.
        /// </summary>
        public string Name => _name;

        /// <summary>
        /// Gets the values of the parameter.
        /// </summary>
        public IEnumerable<object> Values => _values;
    }
}
