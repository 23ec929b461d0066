/*
 * Reports JSON provider failures as a DataException that carries an ErrorCodes value. The code is
 * stored as its enum name in the Data dictionary, and ErrorCode parses it back. The internal
 * static properties and methods build instances with resource messages. Every JSON path error
 * becomes InvalidJsonPath wrapping a JsonPathException, and DataCanNotBeRead wraps the underlying
 * failure.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Runtime.Serialization;
using Resources = GrapeCity.ActiveReports.Core.DataProviders.Resources;

namespace GrapeCity.BI.Data.DataProviders.Json
{
  /// <summary>
  /// The serialization constructor below keeps the type round-trippable, and Data travels with the
  /// base exception.
  /// </summary>
  [Serializable]
  public sealed class JsonDataProviderException : DataException
  {
    [EditorBrowsable(EditorBrowsableState.Never)]
    public JsonDataProviderException()
    {
    }

    private JsonDataProviderException(ErrorCodes errorCode, string message)
      : base(message)
    {
      // Stored as a string, so the code survives serialization of Data; the ErrorCode property
      // parses it back into the enum.
      Data["ErrorCode"] = errorCode.ToString();
    }

    private JsonDataProviderException(ErrorCodes errorCode, string message, Exception inner)
      : base(message, inner)
    {
      Data["ErrorCode"] = errorCode.ToString();
    }

    /// <summary>
    /// Adds one extra Data entry next to the code; InvalidKeyInConnectionString uses it to record
    /// the bad key under "Key".
    /// </summary>
    private JsonDataProviderException(ErrorCodes errorCode, string message, string additionalFieldName,
      object additionalFieldValue) : this(errorCode, message)
      => Data[additionalFieldName] = additionalFieldValue;

    private JsonDataProviderException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    { }

    /// <summary>
    /// The explicit values keep each code's number fixed, whatever order members are added in.
    /// </summary>
    public enum ErrorCodes
    {
      InvalidKeyInConnectionString = 0,
      CommandTextIsEmpty = 1,
      JsonDataSourceNotFound = 2,
      InvalidJson = 3,
      InvalidJsonPath = 4,
      UnexpectedEndOfJson = 5,
      UnexpectedSymbolInJsonPath = 6,
      NoDataNoLocateDataSource = 7,
      JsonDataSourceIsNotAccessible = 8
    }

    public ErrorCodes ErrorCode => (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString());

    /// <summary>
    /// Each access to one of these properties creates a new exception instance, so a thrown
    /// exception is never shared between throws.
    /// </summary>
    internal static Exception CommandTextIsEmpty =>
      new JsonDataProviderException(ErrorCodes.CommandTextIsEmpty, Resources.JsonDataProvider_CommandText_Is_Empty);

    internal static Exception InvalidKeyInConnectionString(string key) =>
      new JsonDataProviderException(ErrorCodes.InvalidKeyInConnectionString,
        string.Format(Resources.JsonDataProvider_InvalidKey_In_ConnectionString, key), "Key", key);

    internal static Exception JsonDataSourceNotFound =>
      new JsonDataProviderException(ErrorCodes.JsonDataSourceNotFound,
        Resources.JsonDesigner_JsonDocumentEmpty);

    internal static Exception InvalidJson(Exception inner) =>
      new JsonDataProviderException(ErrorCodes.InvalidJson, Resources.JsonDesigner_InvalidJsonFile, inner);

    internal static Exception InvalidJsonPath(Exception inner) =>
      new JsonDataProviderException(ErrorCodes.InvalidJsonPath, Resources.JsonDataProvider_InvalidJsonPath, inner);

    /// <summary>
    /// The path helpers all share the InvalidJsonPath code and message; the specific
    /// JsonPathException, passed as the inner exception, tells them apart.
    /// </summary>
    internal static Exception UnexpectedEndOfJson =>
      InvalidJsonPath(JsonPathException.UnexpectedEndOfJson);

    internal static Exception PathEndedWithOpenIndexer =>
      InvalidJsonPath(JsonPathException.PathEndedWithOpenIndexer);

    internal static Exception PathEndedWithOpenQuery =>
      InvalidJsonPath(JsonPathException.PathEndedWithOpenQuery);

    internal static Exception PathEndedWithOpenRegex =>
      InvalidJsonPath(JsonPathException.PathEndedWithOpenRegex);

    internal static Exception PathEndedWithOpenString =>
      InvalidJsonPath(JsonPathException.PathEndedWithOpenString);

    internal static Exception ArrayIndexExpected =>
      InvalidJsonPath(JsonPathException.ArrayIndexExpected);

    internal static Exception OperatorCanNotBeRead =>
      InvalidJsonPath(JsonPathException.OperatorCanNotBeRead);

    internal static Exception UnexpectedSymbolInIndexer(char c) =>
      InvalidJsonPath(JsonPathException.UnexpectedSymbolInIndexer(c));

    internal static Exception UnexpectedSymbolFollowingIndexer(char c) =>
      InvalidJsonPath(JsonPathException.UnexpectedSymbolFollowingIndexer(c));

    internal static Exception UnknownEscapeCharacter(char c) =>
      InvalidJsonPath(JsonPathException.UnknownEscapeCharacter(c));

    internal static Exception UnexpectedSymbolInJsonPath(char c) =>
      InvalidJsonPath(JsonPathException.UnexpectedSymbolInJsonPath(c));

    internal static Exception UnexpectedSymbolInJsonPath(char expectedSymbol, char actualSymbol) =>
      InvalidJsonPath(JsonPathException.UnexpectedSymbolInJsonPath(expectedSymbol, actualSymbol));

    internal static Exception NoDataNoLocateDataSource =>
      new JsonDataProviderException(ErrorCodes.NoDataNoLocateDataSource,
        Resources.JsonDataProvider_NoData_NoLocateDataSource);

    /// <summary>
    /// This one is reported under JsonDataSourceIsNotAccessible, with the failure that occurred
    /// while opening the source as its inner exception.
    /// </summary>
    internal static Exception DataCanNotBeRead(Exception exception) =>
      new JsonDataProviderException(ErrorCodes.JsonDataSourceIsNotAccessible,
        Resources.JsonDataProvider_JsonData_Can_Not_Be_Read, exception);
  }
}
