using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
	/// <summary>
	///  Represents a data source exception.
	/// </summary>
	public class DataSourceException : Exception
	{
		/// <summary>
		///  Specifies a type of exception.
		/// </summary>
		public enum Codes
		{
			/// <summary>
			///  General exception.
			/// </summary>
			General,
			/// <summary>
			///  Unable to create a connection.
			/// </summary>
			UnableToCreateConnection,
			/// <summary>
			///  Unable to open connection.
			/// </summary>
			UnableToOpenConnection,
			/// <summary>
			///  Unable to execute a query.
			/// </summary>
			ExecuteQueryError,
			/// <summary>
			///  Invalid connection string.
			/// </summary>
			InvalidConnectionString,
			/// <summary>
			///  Unable to create a command.
			/// </summary>
			UnableToCreateCommand,
			/// <summary>
			///  Unable to retrieve a schema.
			/// </summary>
			UnableToRetreiveSchema,
			/// <summary>
			///  Schema provider is unavailable.
			/// </summary>
			SchemaProviderUnavaliable
		}

		/// <summary>
		///  Gets a type of exception.
		/// </summary>
		public Codes Code
		{
			get; private set;
		}

		/// <summary>
		///  Initializes a new instance of the DataSourceException with a specified message.
		/// </summary>
		/// <param name="message">Message of the exception.</param>
		public DataSourceException(string message) : base(message)
		{
			// Messages without a code are classed as General.
			Code = Codes.General;
		}

		/// <summary>
		///  Initializes an instance of the DataSourceException with a specified code.
		/// </summary>
		/// <param name="code">Code of the exception.</param>
		public DataSourceException(Codes code)
		{
			// No message is passed, so Message is the base Exception default.
			Code = code;
		}

		/// <summary>
		///  Initializes an instance of the DataSourceException with a specified code and message.
		/// </summary>
		/// <param name="code">Code of the exception.</param>
		/// <param name="message">Message of the exception.</param>
		public DataSourceException(Codes code, string message) : base(message)
		{
			Code = code;
		}

		/// <summary>
		///  Initializes an instance of the DataSourceException with a specified code and nested exception.
		/// </summary>
		/// <param name="code">Code of the exception.</param>
		/// <param name="innerException">Nested exception.</param>
		public DataSourceException(Codes code, Exception innerException)
			: base(innerException.Message, innerException)
		{
			Code = code;
		}
	}
}
