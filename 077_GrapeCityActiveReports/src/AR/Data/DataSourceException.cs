/*
 * Defines an exception that carries a Codes value classifying a data source failure. The
 * message-only constructor sets Code to General, and the other public constructors store the code
 * they are given. The inner-exception constructor reuses the inner exception's message as its own.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.AR.Data
{
	[Serializable]
	public class DataSourceException : Exception
	{
		public DataSourceException.Codes Code { get; private set; }

		public DataSourceException(string message) : base(message)
		{
			Code = DataSourceException.Codes.General;
		}

		public DataSourceException(DataSourceException.Codes code)
		{
			Code = code;
		}

		public DataSourceException(DataSourceException.Codes code, string message) : base(message)
		{
			Code = code;
		}

		/// <summary>
		/// innerException.Message is read while the base constructor is being called, so a null
		/// innerException throws NullReferenceException before this exception is built.
		/// </summary>
		public DataSourceException(DataSourceException.Codes code, Exception innerException) : base(innerException.Message, innerException)
		{
			Code = code;
		}

		protected DataSourceException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public enum Codes
		{
			General,
			UnableToCreateConnection,
			UnableToOpenConnection,
			ExecuteQueryError,
			InvalidConnectionString,
			UnableToCreateCommand,
			UnableToRetreiveSchema,
			SchemaProviderUnavaliable
		}
	}
}
