using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Core.DataProviders;

namespace GrapeCity.BI.Data.DataProviders.Json
{
    /// <summary>
    /// Throws on errors in JSON path expressions.
    /// </summary>
    [Serializable]
    public sealed class JsonPathException : DataException
    {
        /// <summary>
        /// Specifies error codes for <see cref="JsonPathException"/>.
        /// </summary>
        public enum ErrorCodes
        {
            /// <summary>
            /// The specified path ended unexpectedly.
            /// </summary>
            UnexpectedEndOfJson,

            /// <summary>
            /// Unexpected symbol in JSON path expression.
            /// </summary>
            UnexpectedSymbolInJsonPath,

            /// <summary>
            /// Array index expected but not found.
            /// </summary>
            ArrayIndexExpected,

            /// <summary>
            /// Path ended with open indexer.
            /// </summary>
            PathEndedWithOpenIndexer,

            /// <summary>
            /// Path ended with open query.
            /// </summary>
            PathEndedWithOpenQuery,

            /// <summary>
            /// Path ended with open regex.
            /// </summary>
            PathEndedWithOpenRegex,

            /// <summary>
            /// Path ended with open string.
            /// </summary>
            PathEndedWithOpenString,

            /// <summary>
            /// Unknown escape character in JSON path.
            /// </summary>
            UnknownEscapeCharacter,

            /// <summary>
            /// Raised when a comparison operator in a path filter cannot be parsed.
            /// </summary>
            OperatorCanNotBeRead,

            /// <summary>
            /// Raised when a symbol follows a closed indexer where none is allowed.
            /// </summary>
            UnexpectedSymbolFollowingIndexer,

            /// <summary>
            /// Unexpected symbol on indexer
            /// </summary>
            UnexpectedSymbolInIndexer,
        }

        /// <summary>
        /// Gets an <see cref="ErrorCodes"/> value specifies the error code.
        /// </summary>
        public ErrorCodes ErrorCode => (ErrorCodes) Enum.Parse(typeof (ErrorCodes), Data["ErrorCode"].ToString());

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonPathException"/> class.
        /// </summary>
        /// <remarks>This constructor is required for XML serialization.</remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public JsonPathException()
        {
        }

        /// <summary>
        /// The code is kept in Data as a string and parsed back by ErrorCode.
        /// </summary>
        JsonPathException(ErrorCodes errorCode, string message)
            : base(message)
        {
            Data["ErrorCode"] = errorCode.ToString();
        }

        /// <summary>
        /// Adds the offending symbol or character to Data under its own key.
        /// </summary>
        JsonPathException(ErrorCodes errorCode, string message, string additionalFieldName, object additionalFieldValue)
            : this(errorCode, message)
        {
            Data[additionalFieldName] = additionalFieldValue;
        }
        /// <summary>
        /// Needed for deserialization; the base class restores Data with the code.
        /// </summary>
        JsonPathException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        internal static Exception UnexpectedEndOfJson => new JsonPathException(ErrorCodes.UnexpectedEndOfJson, Resources.UnexpectedEndOfJson);
        internal static Exception PathEndedWithOpenIndexer => new JsonPathException(ErrorCodes.PathEndedWithOpenIndexer, Resources.JsonPathEndedWithOpenIndexer);
        internal static Exception PathEndedWithOpenQuery => new JsonPathException(ErrorCodes.PathEndedWithOpenQuery, Resources.JsonPathEndedWithOpenQuery);
        internal static Exception PathEndedWithOpenRegex => new JsonPathException(ErrorCodes.PathEndedWithOpenRegex, Resources.JsonPathEndedWithOpenRegex);
        internal static Exception PathEndedWithOpenString => new JsonPathException(ErrorCodes.PathEndedWithOpenString, Resources.JsonPathEndedWithOpenString);
        internal static Exception ArrayIndexExpected => new JsonPathException(ErrorCodes.ArrayIndexExpected, Resources.ArrayIndexExpected);
        internal static Exception OperatorCanNotBeRead => new JsonPathException(ErrorCodes.OperatorCanNotBeRead, Resources.OperatorCanNotBeRead);

        internal static Exception UnexpectedSymbolInIndexer(char c) =>
            new JsonPathException(ErrorCodes.UnexpectedSymbolInIndexer, string.Format(Resources.UnexpectedSymbolInIndexer, c), "Symbol", c);

        internal static Exception UnexpectedSymbolFollowingIndexer(char c) =>
            new JsonPathException(ErrorCodes.UnexpectedSymbolFollowingIndexer, string.Format(Resources.UnexpectedSymbolFollowingIndexer, c), "Symbol", c);

        internal static Exception UnknownEscapeCharacter(char c) =>
            new JsonPathException(ErrorCodes.UnknownEscapeCharacter, string.Format(Resources.UnknownEscapeCharacter, c), "EscapeCharacter", c);

        /// <summary>
        /// Symbols are stored as a char array under "Symbols" in both overloads, so handlers can
        /// read them the same way.
        /// </summary>
        internal static Exception UnexpectedSymbolInJsonPath(char c) =>
            new JsonPathException(ErrorCodes.UnexpectedSymbolInJsonPath, string.Format(Resources.UnexpectedSymbolInJsonPath, c), "Symbols", new[] {c});

        /// <summary>
        /// Example: expecting ']' but reading ')' stores the two symbols in that order.
        /// </summary>
        internal static Exception UnexpectedSymbolInJsonPath(char expectedSymbol, char actualSymbol) => new JsonPathException(ErrorCodes.UnexpectedSymbolInJsonPath,
            string.Format(Resources.UnexpectedSymbolInJsonPathUseExpected, expectedSymbol, actualSymbol), "Symbols", new[] {expectedSymbol, actualSymbol});
    }
}
