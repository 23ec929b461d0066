using GrapeCity.ActiveReports.Extensibility.Data;

using System.Data;

namespace GrapeCity.ActiveReports.ReportsCore.Data.DataProviders
{
	/// <summary>
	/// Represents a parameter to a <see cref="IDbCommand"/>.
	/// </summary>
	public sealed class DataParameter : GrapeCity.ActiveReports.Extensibility.Data.IDataParameter
	{
		/// <summary>
		/// The fields are plain storage with no validation, so a null name or value is kept as
		/// given.
		/// </summary>
		private string _parameterName;
		private object _value;

		/// <summary>
		/// Initializes a new instance of the <see cref="DataParameter"/> class.
		/// </summary>
		public DataParameter()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DataParameter"/> class that uses the parameter specified and value.
		/// </summary>
		/// <param name="parameterName">The name of the parameter to map.</param>
		/// <param name="value">An <see cref="object"/> that is the value of the parameter.</param>
		public DataParameter(string parameterName, object value)
		{
			// Stores both values as given, with no prefixing or conversion.
			_parameterName = parameterName;
			_value = value;
		}

		/// <summary>
		/// Gets or sets the name of the parameter.
		/// </summary>
		public string ParameterName { get { return _parameterName; } set { _parameterName = value; } }

		/// <summary>
		/// Gets or sets the value of the parameter.
		/// </summary>
		public object Value { get { return _value; } set { _value = value; } }
	}
}
