/*
 * Defines the exception the JSON provider throws, plus internal factories that build it for each
 * kind of failure. Each factory pairs an ErrorCodes member with a localized message from
 * Resources. Some also format in the offending key or symbol, or wrap an inner exception. The code
 * is stored by name in the exception's Data dictionary and parsed back by ErrorCode, so it travels
 * with the Data that the base Exception serializes.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Core.DataProviders;

namespace GrapeCity.BI.Data.DataProviders.Json
{
    /// <summary>
    /// The exception that is thrown when an error occurs while working with a json data source.
    /// </summary>
    [Serializable]
    public sealed class JsonDataProviderException : System.Data.DataException
    {
        /// <summary>
        /// ErrorCode parses members by name, so renaming a member breaks reading any stored code
        /// that uses the old name.
        /// </summary>
        public enum ErrorCodes
        {
            InvalidKeyInConnectionString,
            CommandTextIsEmpty,
            JsonDataSourceNotFound,
            InvalidJson,
            InvalidJsonPath, // selectors are wrong
            UnexpectedEndOfJson,
            UnexpectedSymbolInJsonPath,
            NoDataNoLocateDataSource,
            NoResourceLocator, // no resource locator
        }

        /// <summary>
        /// Gets the error code.
        /// </summary>
        public ErrorCodes ErrorCode
        {
            // Reads the "ErrorCode" entry written by the coded private constructors; the public
            // parameterless constructor writes none.
            get { return (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString()); }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public JsonDataProviderException()
        {
        }

        private JsonDataProviderException(ErrorCodes errorCode, string message) : base(message)
        {
            Data["ErrorCode"] = errorCode.ToString();
        }

        private JsonDataProviderException(ErrorCodes errorCode, string message, Exception innerException) : base(message,
            innerException)
        {
            Data["ErrorCode"] = errorCode.ToString();
        }

        /// <summary>
        /// Deserialization is left to the base constructor, and the ErrorCode entry returns with
        /// the restored Data.
        /// </summary>
        private JsonDataProviderException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Each read builds a new exception, as do the other factory members below, so every throw
        /// gets its own instance.
        /// </summary>
        internal static Exception CommandTextEmptyException
        {
            get
            {
                return new JsonDataProviderException(ErrorCodes.CommandTextIsEmpty, Resources.LocalizedText01);
            }
        }

        internal static Exception InvalidKeyException(string key)
        {
            // Besides the message, stores the key under Data["key"]. For example,
            // FromString("foo=1") throws with code InvalidKeyInConnectionString and Data["key"] =
            // "foo".
            return new JsonDataProviderException(ErrorCodes.InvalidKeyInConnectionString, string.Format(Resources.LocalizedText05, key))
            {
                Data = {[nameof(key)] = key}
            };
        }

        internal static Exception DataSourceNotFoundException
        {
            get
            {
                return new JsonDataProviderException(ErrorCodes.JsonDataSourceNotFound, Resources.LocalizedText07);
            }
        }

        internal static Exception InvalidJsonException(Exception innerException)
        {
            return new JsonDataProviderException(ErrorCodes.InvalidJson, Resources.LocalizedText06, innerException);
        }

        internal static Exception InvalidJsonPathException(Exception innerException)
        {
            return new JsonDataProviderException(ErrorCodes.InvalidJsonPath, Resources.LocalizedText08, innerException);
        }

        internal static Exception UnexpectedEndOfJsonException
        {
            get
            {
                return new JsonDataProviderException(ErrorCodes.UnexpectedEndOfJson, Resources.LocalizedText14);
            }
        }

        /// <summary>
        /// Uses the given text as the message with no resource lookup;
        /// UnexpectedSymbolInPathWithMessage does the same.
        /// </summary>
        internal static Exception UnexpectedEndOfJsonWithMessage(string message)
        {
            return new JsonDataProviderException(ErrorCodes.UnexpectedEndOfJson, message);
        }

        internal static Exception UnexpectedSymbolInPathException(char symbol)
        {
            return new JsonDataProviderException(ErrorCodes.UnexpectedSymbolInJsonPath,
                string.Format(Resources.LocalizedText15, symbol));
        }

        internal static Exception UnexpectedSymbolInPathWithMessage(string symbol)
        {
            return new JsonDataProviderException(ErrorCodes.UnexpectedSymbolInJsonPath,
                symbol);
        }

        internal static Exception UnexpectedSymbolPairInPathException(char c, char c1)
        {
            return new JsonDataProviderException(ErrorCodes.UnexpectedSymbolInJsonPath,
                string.Format(Resources.LocalizedText16, c, c1));
        }

        internal static Exception NoDataNoLocateException
        {
            get
            {
                return new JsonDataProviderException(ErrorCodes.NoDataNoLocateDataSource, Resources.LocalizedText09);
            }
        }

        /// <summary>
        /// Gets the exception that is thrown when the property ResourceLocator is null.
        /// </summary>
        public static Exception ResourceLocatorNotSpecified
        {
            // Unlike the other factories this one is public, so code outside the assembly can
            // raise the same coded error.
            get
            {
                return new JsonDataProviderException(ErrorCodes.NoResourceLocator, Resources.LocalizedText10);
            }
        }
    }
}
