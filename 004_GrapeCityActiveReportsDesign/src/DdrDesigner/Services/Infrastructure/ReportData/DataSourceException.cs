/*
 * Carries a category code along with the usual exception message, so that callers can tell which
 * kind of data-source failure occurred. Constructors given only a message use General.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DataSourceException : Exception
	{
		public DataSourceException.Codes Code { get; private set; }

		public DataSourceException(string message) : base(message)
		{
			Code = Codes.General;
		}

		/// <summary>
		/// The base Exception keeps its default message, because only the code is supplied.
		/// </summary>
		public DataSourceException(Codes code)
		{
			Code = code;
		}

		public DataSourceException(Codes code, string message) : base(message)
		{
			Code = code;
		}

		/// <summary>
		/// The message is taken from the inner exception, so innerException must not be null.
		/// </summary>
		public DataSourceException(Codes code, Exception innerException)
			: base(innerException.Message, innerException)
		{
			Code = code;
		}

		public enum Codes
		{
			General = 0,

			UnableToCreateConnection,

			UnableToOpenConnection,

			ExecuteQueryError,

			InvalidConnectionString,

			UnableToCreateCommand,

			UnableToRetreiveSchema,

			SchemaProviderUnavaliable,

			DataProviderWasNotLoaded,

			DataProviderWasNotSpecified,

			UnknownDataProvider,
		}
	}
}
