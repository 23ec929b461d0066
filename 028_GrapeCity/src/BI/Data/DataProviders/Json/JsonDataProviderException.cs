using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Core.DataProviders;

namespace GrapeCity.BI.Data.DataProviders.Json
{
    /// <summary>
    /// Throws on errors from <see cref="JsonDataProvider"/> work.
    /// </summary>
    [Serializable]
    public sealed class JsonDataProviderException : DataException
    {
        /// <summary>
        /// Specifies error codes for <see cref="JsonDataProviderException"/>.
        /// </summary>
        public enum ErrorCodes
        {
            /// <summary>
            /// Some key is not allowed in the connection string.
            /// </summary>
            InvalidKeyInConnectionString,

            /// <summary>
            /// The command text must not be empty.
            /// </summary>
            CommandTextIsEmpty,

            /// <summary>
            /// Json Data Source not found.
            /// </summary>
            JsonDataSourceNotFound,

            /// <summary>
            /// Please specify a valid JSON.
            /// </summary>
            InvalidJson,

            /// <summary>
            /// Invalid path for data extraction.
            /// </summary>
            InvalidJsonPath,

            /// <summary>
            /// The specified path ended unexpectedly.
            /// </summary>
            UnexpectedEndOfJson,

            /// <summary>
            /// Unexpected symbol in JSON path expression.
            /// </summary>
            UnexpectedSymbolInJsonPath,

            /// <summary>
            /// No provided data source and geting Schema from URL is turned off
            /// </summary>
            NoDataNoLocateDataSource,

            /// <summary>
            /// File path or HTTP URL references unreachable or unavailable source
            /// </summary>
            JsonDataSourceIsNotAccessible
        }

        /// <summary>
        /// Gets an <see cref="ErrorCodes"/> value specifies the error code.
        /// </summary>
        public ErrorCodes ErrorCode => (ErrorCodes) Enum.Parse(typeof (ErrorCodes), Data["ErrorCode"].ToString());

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonDataProviderException"/> class.
        /// </summary>
        /// <remarks>This constructor is required for XML serialization.</remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public JsonDataProviderException()
        {
        }

        /// <summary>
        /// The code is stored as its name in Data rather than a field, so ErrorCode reads it back
        /// with Enum.Parse and it survives serialization through the base exception.
        /// </summary>
        JsonDataProviderException(ErrorCodes errorCode, string message)
            : base(message)
        {
            // Stored as a string; ErrorCode parses it back, so renaming an enum member breaks
            // reading codes stored under the old name.
            Data["ErrorCode"] = errorCode.ToString();
        }

        /// <summary>
        /// Used for failures caused by another exception, keeping it as InnerException.
        /// </summary>
        JsonDataProviderException(ErrorCodes errorCode, string message, Exception inner)
            : base(message, inner)
        {
            Data["ErrorCode"] = errorCode.ToString();
        }

        /// <summary>
        /// Adds one extra named entry to Data beside the error code, such as the offending
        /// connection string key.
        /// </summary>
        JsonDataProviderException(ErrorCodes errorCode, string message, string additionalFieldName, object additionalFieldValue)
            : this(errorCode, message)
        {
            // The indexer overwrites, so passing "ErrorCode" as the field name would replace the
            // stored code.
            Data[additionalFieldName] = additionalFieldValue;
        }

        /// <summary>
        /// Needed so the exception can be rebuilt when deserialized; Data, and with it the code, is
        /// restored by the base class.
        /// </summary>
        JsonDataProviderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        internal static Exception CommandTextIsEmpty => new JsonDataProviderException(ErrorCodes.CommandTextIsEmpty, Resources.CommandTextIsEmpty);

        /// <summary>
        /// The key goes both into the formatted message and into Data under "Key".
        /// </summary>
        internal static Exception InvalidKeyInConnectionString(string key) =>
            new JsonDataProviderException(ErrorCodes.InvalidKeyInConnectionString, string.Format(Resources.InvalidKeyInConnectionString, key), "Key", key);

        internal static Exception JsonDataSourceNotFound => new JsonDataProviderException(ErrorCodes.JsonDataSourceNotFound, Resources.JsonDataSourceNotFound);

        /// <summary>
        /// Wraps a parse failure of the JSON data itself, as opposed to a bad path.
        /// </summary>
        internal static Exception InvalidJson(Exception inner) => new JsonDataProviderException(ErrorCodes.InvalidJson, Resources.JsonDataInvalid, inner);
        /// <summary>
        /// All path faults share the InvalidJsonPath code; the specific JsonPathException code is
        /// found on the inner exception.
        /// </summary>
        internal static Exception InvalidJsonPath(Exception inner) => new JsonDataProviderException(ErrorCodes.InvalidJsonPath, Resources.JsonPathInvalid, inner);
        /// <summary>
        /// Each property builds a new instance per access, so the thrown exceptions never share
        /// state.
        /// </summary>
        internal static Exception UnexpectedEndOfJson => InvalidJsonPath(Json.JsonPathException.UnexpectedEndOfJson);
        internal static Exception PathEndedWithOpenIndexer => InvalidJsonPath(Json.JsonPathException.PathEndedWithOpenIndexer);
        internal static Exception PathEndedWithOpenQuery => InvalidJsonPath(Json.JsonPathException.PathEndedWithOpenQuery);
        internal static Exception PathEndedWithOpenRegex => InvalidJsonPath(Json.JsonPathException.PathEndedWithOpenRegex);
        internal static Exception PathEndedWithOpenString => InvalidJsonPath(Json.JsonPathException.PathEndedWithOpenString);
        internal static Exception ArrayIndexExpected => InvalidJsonPath(Json.JsonPathException.ArrayIndexExpected);
        internal static Exception OperatorCanNotBeRead => InvalidJsonPath(Json.JsonPathException.OperatorCanNotBeRead);
        internal static Exception UnexpectedSymbolInIndexer(char c) => InvalidJsonPath(Json.JsonPathException.UnexpectedSymbolInIndexer(c));
        internal static Exception UnexpectedSymbolFollowingIndexer(char c) => InvalidJsonPath(Json.JsonPathException.UnexpectedSymbolFollowingIndexer(c));
        internal static Exception UnknownEscapeCharacter(char c) => InvalidJsonPath(Json.JsonPathException.UnknownEscapeCharacter(c));
        internal static Exception UnexpectedSymbolInJsonPath(char c) => InvalidJsonPath(Json.JsonPathException.UnexpectedSymbolInJsonPath(c));
        internal static Exception UnexpectedSymbolInJsonPath(char expectedSymbol, char actualSymbol) => InvalidJsonPath(Json.JsonPathException.UnexpectedSymbolInJsonPath(expectedSymbol, actualSymbol));

        internal static Exception NoDataNoLocateDataSource => new JsonDataProviderException(ErrorCodes.NoDataNoLocateDataSource, Resources.NoDataNoLocateDataSource);
        /// <summary>
        /// Reported under JsonDataSourceIsNotAccessible, keeping the read failure as the inner
        /// exception.
        /// </summary>
        internal static Exception DataCanNotBeRead(Exception exception)=> new JsonDataProviderException(ErrorCodes.JsonDataSourceIsNotAccessible, Resources.JsonDataCannotBeRead, exception);
    }
}
