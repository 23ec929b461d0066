namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
    /// <summary>
    /// A default implementation of the <see cref="GrapeCity.ActiveReports.Extensibility.Data.IDataParameter"/> interface.
    /// </summary>
    public sealed class DataParameter : Extensibility.Data.IDataParameter
    {
        private string _parameterName;
        private object _value;

        /// <summary>
        /// Creates an instance of the <see cref="DataParameter"/> class.
        /// </summary>
        public DataParameter() { }

        /// <summary>
        /// Creates an instance of the <see cref="DataParameter"/> class with the specified parameters' name and value.
        /// </summary>
        /// <param name="parameterName">Parameter's name.</param>
        /// <param name="value">Parameter's value.</param>
        public DataParameter(string parameterName, object value)
        {
            _parameterName = parameterName;
            _value = value;
        }

        /// <inheritdoc />
        public string ParameterName
        {
            get => _parameterName;
            set => _parameterName = value;
        }

        /// <inheritdoc />
        public object Value
        {
            get => _value;
            set => _value = value;
        }
    }
}
