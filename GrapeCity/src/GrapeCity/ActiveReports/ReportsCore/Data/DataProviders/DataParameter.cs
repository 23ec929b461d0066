using GrapeCity.ActiveReports.Extensibility.Data;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
    /// <summary>
    /// Describes a connection-specific parameter that is used in a Sql statement, stored procedure or 
    /// as the argument to an extended analytics query.
    /// </summary>
    public sealed class DataParameter : IDataParameter
    {
        /// <summary>
        /// Both fields start null with the parameterless constructor; no name or value checks are
        /// made.
        /// </summary>
        private string _parameterName;
        private object _value;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataParameter"/> class
        /// </summary>
        public DataParameter()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="DataParameter"/>, with given parameter name and value
        /// </summary>
        /// <param name="parameterName">Name of the parameter</param>
        /// <param name="value">Value of the parameter</param>
        public DataParameter(string parameterName, object value)
        {
            // Name and value are stored as given, so null or duplicate names pass through to the
            // query layer.
            _parameterName = parameterName;
            _value = value;
        }

        /// <summary>
        /// Parameter name.
        /// </summary>
        public string ParameterName
        {
            get => _parameterName;
            set => _parameterName = value;
        }

        /// <summary>
        /// Parameter value.
        /// </summary>
        public object Value
        {
            get => _value;
            set => _value = value;
        }
    }
}
