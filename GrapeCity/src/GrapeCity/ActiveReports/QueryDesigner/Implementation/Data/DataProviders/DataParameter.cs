namespace GrapeCity.ActiveReports.QueryDesigner.Implementation.Data.DataProviders
{
    /// <summary>
    /// Represents an instance of a parameter.
    /// </summary>
    public sealed class DataParameter : IDataParameter
    {
        /// <summary>
        /// A plain holder with no validation; the name and value stay null until they are set.
        /// </summary>
        private string _parameterName;
        private object _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataParameter" /> class.
        /// </summary>
        public DataParameter()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataParameter" /> class.
        /// </summary>
        /// <param name="parameterName">A name of the parameter.</param>
        /// <param name="value">A value of the parameter.</param>
        /// <remarks>The arguments are not validated; the name or the value may be null.</remarks>
        public DataParameter(string parameterName, object value)
        {
            _parameterName = parameterName;
            _value = value;
        }

        /// <summary>
        /// Gets or sets the name of the parameter.
        /// </summary>
        /// <returns>
        /// The name of the parameter. The default is null.
        /// </returns>
        public string ParameterName
        {
            get
            {
                return _parameterName;
            }

            set
            {
                _parameterName = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of the parameter.
        /// </summary>
        /// <returns>
        /// The value of the parameter. The default value is null.
        /// </returns>
        public object Value
        {
            get
            {
                return _value;
            }

            set
            {
                _value = value;
            }
        }
    }
}
