using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Core.DataProviders.Excel
{
	/// <summary>
	/// The exception that is thrown when the Excel data provider fails.
	/// </summary>
	[Serializable]
	public sealed class ExcelDataProviderException : System.Data.DataException
	{
		/// <summary>
		/// These properties create a new exception on every read, so each throw gets its own
		/// instance and stack trace.
		/// </summary>
		internal static Exception ConnectionStringIsEmpty =>
			new ExcelDataProviderException(
				ErrorCodes.ConnectionStringIsEmpty,
				"Connection string is empty."
			);

		internal static Exception CommandTextIsEmpty =>
			new ExcelDataProviderException(
				ErrorCodes.CommandTextIsEmpty,
				"Command text is empty."
			);

		internal static Exception LocateDataSourceReturnsNoData =>
			new ExcelDataProviderException(
				ErrorCodes.LocateDataSourceReturnsNoData,
				"LocateDataSource does not return data for the specified DataSource."
			);

		internal static Exception ConnectionClosed =>
			new ExcelDataProviderException(
				ErrorCodes.ConnectionClosed,
				"Connection closed."
			);

		internal static Exception BookOpeningFailed(string dataSource, Exception exception)
		{
			var exc = new ExcelDataProviderException(
				ErrorCodes.BookOpeningFailed,
				"Error opening connection.",
				exception
			);
			// Add throws if the key already exists; this is safe here only because the instance
			// was just created.
			exc.Data.Add("DataSource", dataSource);

			return exc;
		}

		internal static Exception NoDataSource =>
			new ExcelDataProviderException(
				ErrorCodes.NoDataSource,
				"The DataSource is not specified."
			);

		/// <summary>
		/// The code is stored as its name in Data, so this throws if that entry is removed or
		/// changed to a name not in ErrorCodes.
		/// </summary>
		public ErrorCodes ErrorCode => (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString());

		[EditorBrowsable(EditorBrowsableState.Never)]
		public ExcelDataProviderException () { }

		internal static Exception SourceNotFound(string source)
		{
			var exc = new ExcelDataProviderException(
				ErrorCodes.SourceNotFound,
				"Source \"" + source + "\" not found."
			);

			// Keeps the raw source name in Data so callers can read it without parsing the
			// message.
			exc.Data["Source"] = source;

			return exc;
		}

		internal static Exception InvalidExcelQuery(string source)
		{
			var exc = new ExcelDataProviderException(
				ErrorCodes.InvalidQuery,
				"Invalid Excel query \"" + source + "\"."
			);

			// Unlike the other factories, the query text appears only in the message and is not
			// copied into Data.
			return exc;
		}

		internal static Exception InvalidKeyInConnectionString(string key)
		{
			var exc = new ExcelDataProviderException(
				ErrorCodes.InvalidKeyInConnectionString,
				"The \"" + key + "\" parameter is not supported in the Excel connection string."
			);

			exc.Data["Key"] = key;

			return exc;
		}

		internal static Exception QueryParameterIsNotSupported(string source)
		{
			var exc = new ExcelDataProviderException(
				ErrorCodes.QueryParameterInNotSupported,
				"The \"" + source + "\" parameter is not supported in the Excel query string."
			);

			return exc;
		}

		/// <summary>
		/// Every exception records its code in Data, which the ErrorCode property reads back.
		/// </summary>
		private ExcelDataProviderException(ErrorCodes errorCode, string message) : base(message)
		{
			Data["ErrorCode"] = errorCode.ToString();
		}

		private ExcelDataProviderException(ErrorCodes errorCode, string message, Exception innerException)
			: base(message, innerException)
		{
			Data["ErrorCode"] = errorCode.ToString();
		}

		/// <summary>
		/// Error codes
		/// </summary>
		public enum ErrorCodes
		{
			/// <summary>
			/// Source not found
			/// </summary>
			SourceNotFound,

			/// <summary>
			/// Connection closed
			/// </summary>
			ConnectionClosed,

			/// <summary>
			/// Command text is empty
			/// </summary>
			CommandTextIsEmpty,

			/// <summary>
			/// Connection string is empty
			/// </summary>
			ConnectionStringIsEmpty,

			/// <summary>
			/// Locate data source return no data
			/// </summary>
			LocateDataSourceReturnsNoData,

			/// <summary>
			/// Invalid Excel query
			/// </summary>
			InvalidQuery,

			/// <summary>
			/// Query parameter is not supported
			/// </summary>
			QueryParameterInNotSupported,

			/// <summary>
			/// Book opening failed
			/// </summary>
			BookOpeningFailed,

			/// <summary>
			/// No datasource
			/// </summary>
			NoDataSource,

			/// <summary>
			/// Invalid key in the connection string
			/// </summary>
			InvalidKeyInConnectionString
		}
	}
}
