using System.Collections.Generic;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Data
{
    /// <summary>
    /// Name and value of one slicer's state, kept as given.
    /// </summary>
    public class ReportSlicerState
    {
        public ReportSlicerState(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public object Value { get; }
    }

    /// <summary>
    /// An information object containing the report parameter label and value.
    /// </summary>
    public class ReportParameterInfo<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReportParameterInfo{T}"/>.
        /// </summary>
        /// <param name="label">A report parameter label.</param>
        /// <param name="value">An object containing the report parameter value.</param>
        public ReportParameterInfo(string label, T value)
        {
            // Label and value are stored as given. Neither is checked for null.
            Label = label;
            Value = value;
        }

        /// <summary>
        /// Gets the report parameter label.
        /// </summary>
        public string Label { get; }

        /// <summary>
        /// Gets the report parameter value.
        /// </summary>
        public T Value { get; }
    }

    /// <summary>
    /// An object representing a report subreports info.
    /// </summary>
    public class SubreportsInfo
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SubreportsInfo"/> object.
        /// </summary>
        public SubreportsInfo(string[] definitions, Dictionary<string, int>[] map)
        {
            Definitions = definitions;
            Map = map;
        }

        public string[] Definitions { get; }

        public Dictionary<string, int>[] Map { get; }
    }
}
