using System;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
    /// <summary>
    /// Describes parameter in the list of drillthrough action parameters
    /// </summary>
    public struct DrillthroughParameter
    {
        private readonly string name;
        private readonly object value;
        /// <summary>
        /// When omit is true, consumers use the parameter's default and ignore the stored value.
        /// </summary>
        private readonly bool omit;

        /// <summary>
        /// Creates a new instance of <see cref="DrillthroughParameter"/> struct.
        /// </summary>
        /// <param name="name">Name of the drillthrough parameter.</param>
        /// <param name="value">Value of the parameter or empty array of not present.</param>
        /// <param name="omit">True, if the report should use parameter default value instead of <paramref name="value" /> parameter.</param>
        public DrillthroughParameter(string name, object value, bool omit)
        {
            // A null name becomes an empty string, so Name never returns null; the value itself is
            // stored as given, null included.
            if (name == null)
                name = String.Empty;
            this.name = name;
            this.value = value;
            this.omit = omit;
        }
        /// <summary>
        /// Returns name of the parameter.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }
        /// <summary>
        /// Returns value.
        /// </summary>
        public object Value
        {
            get
            {
                return this.value;
            }
        }
        /// <summary>
        /// Returns whether the parameters is to be omitted
        /// </summary>
        /// <remarks>
        /// true if the value should not be set; otherwise, false.
        /// </remarks>
        public bool Omit
        {
            get
            {
                return this.omit;
            }
        }
    }
}
