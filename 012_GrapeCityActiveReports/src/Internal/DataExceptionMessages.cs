/*
 * Turns any exception raised while binding report data into a ReportDataException whose details
 * text is a user-facing resource message. WrapException is the entry point: GetDetailsMessage
 * picks a helper from the exception's runtime type, and each helper maps that exception's error
 * code to a resource string. Some strings are formatted with a value read from Exception.Data
 * through TryGetValue. When no specific message applies, most helpers return the exception's own
 * Message. The class holds no state, so calls need no particular order.
 */
using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.AR;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.BI.Data.DataProviders.DataSet;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.ObjectDataSource;
using GrapeCity.BI.Data.DataProviders.Xml;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using DataException = System.Data.DataException;

namespace GrapeCity.ActiveReports.Internal {
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    internal static class DataExceptionMessages {
        /// <summary>
        /// The result keeps the original exception as its inner exception. The fixed
        /// DataBindingFailed text is the headline, and the type-specific text from
        /// GetDetailsMessage becomes the details message.
        /// </summary>
        internal static ReportDataException WrapException(Exception exception)
        {
            return new ReportDataException(CommonResources.ReportException_DataBindingFailed, GetDetailsMessage(exception), exception);
        }

        private static string GetDetailsMessage(Exception exception)
        {
            string message;
            // Cases are tested from top to bottom and the first matching pattern wins. An
            // exception that matches more than one pattern gets the earlier helper, so reordering
            // these cases can change the message. A null exception matches none of the type
            // patterns and reaches the default branch.
            switch (exception)
            {
                case XmlDataProviderException e:
                    message = GetXmlDataProviderMessage(e);
                    break;
                case JsonDataProviderException e:
                    message = GetJsonDataProviderMessage(e);
                    break;
                case ObjectProviderException e:
                    message = GetObjectProviderMessage(e);
                    break;
                case DataSetProviderException e:
                    message = GetDataSetProviderMessage(e);
                    break;
                // The Excel exception is recognised by the simple name of its runtime type, not by
                // a type test. Any DataException whose Type.Name is exactly this text matches,
                // whatever its namespace, and the comparison is ordinal and case-sensitive.
                case DataException dataException when string.Equals(dataException.GetType().Name, "ExcelDataProviderException"):
                    message = GetExcelDataProviderMessage(dataException);
                    break;
                case DataBindingException e:
                    message = GetDataBindingMessage(e);
                    break;
                case ReportDataLayer.DataSetLayerException e:
                    message = GetDataSetLayerMessage(e);
                    break;
                case JsonDataSourceException e:
                    message = GetJsonDataSourceMessage(e);
                    break;
                case XmlDataSourceException e:
                    message = GetXMLDataSourceMessage(e);
                    break;
                case DbDataSourceException dbDataSourceException:
                    message = GetDbDataSourceMessage(dbDataSourceException);
                    break;
                // Exception types not listed above, including null, get the generic data-reading
                // message rather than their own Message.
                default:
                    message = CommonResources.DataLayerException_CommonDataReadingError;
                    break;
            }
            return message;
        }

        private static string GetDbDataSourceMessage(DbDataSourceException dbDataSourceException)
        {
            // Only DataProviderNotFound gets a specific message. It is formatted with the provider
            // name stored under the "DataProvider" key of Data, which is read by direct indexing
            // rather than through TryGetValue. Every other code gets the generic reading-error
            // text.
            return dbDataSourceException.ErrorCode == PageReportModel.DbErrorCodes.DataProviderNotFound
                ? string.Format(GrapeCity.ActiveReports.ReportsCore.AssemblyResources.CommonResources.DataProviderNotFound, dbDataSourceException.Data["DataProvider"])
                : CommonResources.DataLayerException_CommonDataReadingError;
        }

        private static string GetDataSetLayerMessage(ReportDataLayer.DataSetLayerException dataSet)
        {
            // Every DataSetLayerException gets the data-member-not-found message, formatted with
            // its DataMember, with no error code checked.
            return string.Format(CommonResources.DataLayerException_DataMemberNotFound, dataSet.DataMember);
        }

        private static string GetXmlDataProviderMessage(XmlDataProviderException e)
        {
            switch (e.ErrorCode)
            {
                case XmlDataProviderException.ErrorCodes.SourceNotFound:
                case XmlDataProviderException.ErrorCodes.LocateDataSourceReturnsNoData:
                    return CommonResources.XmlDataProviderException_DataSourceIsNotAccessible;
                // The when guard makes this case match only if Data holds a "Key" entry. Without
                // one, InvalidKeyInConnectionString falls to the default branch and the
                // exception's own Message is returned.
                case XmlDataProviderException.ErrorCodes.InvalidKeyInConnectionString when TryGetValue(e.Data, "Key", out var key):
                    return string.Format(CommonResources.InvalidKeyInConnectionString, key);
                case XmlDataProviderException.ErrorCodes.CommandTextIsEmpty:
                    return CommonResources.XmlDataProviderException_CommandTextIsEmpty;
                case XmlDataProviderException.ErrorCodes.InvalidData:
                    return CommonResources.XmlDataProviderException_XmlDataIsInvalid;
                default:
                    // Codes not listed above fall back to the provider exception's own Message
                    // text.
                    return e.Message;
            }
        }

        private static string GetJsonDataProviderMessage(JsonDataProviderException e)
        {
            switch (e.ErrorCode)
            {
                case JsonDataProviderException.ErrorCodes.CommandTextIsEmpty:
                    return CommonResources.JsonDataProviderException_CommandTextIsEmpty;
                case JsonDataProviderException.ErrorCodes.ConnectionStringIsEmpty:
                case JsonDataProviderException.ErrorCodes.SourceNotFound:
                case JsonDataProviderException.ErrorCodes.LocateDataSourceReturnsNoData:
                    return CommonResources.JsonDataProviderException_SourceNotFound;
                case JsonDataProviderException.ErrorCodes.InvalidData:
                    return CommonResources.JsonDataProviderException_DataIsInvalid;
                case JsonDataProviderException.ErrorCodes.DataReadingError:
                    // DataReadingError reuses the general DataBindingException resource, the same
                    // text GetDataBindingMessage returns for codes it does not list.
                    return CommonResources.DataBindingException;
                // As in the XML helper, a missing "Key" entry in Data makes this case fail to
                // match, leaving the default Message.
                case JsonDataProviderException.ErrorCodes.InvalidKeyInConnectionString when TryGetValue(e.Data, "Key", out var key):
                    return string.Format(CommonResources.InvalidKeyInConnectionString, key);
                default:
                    return e.Message;
            }
        }

        private static string GetObjectProviderMessage(ObjectProviderException e)
        {
            switch (e.ErrorCode)
            {
                // Three distinct codes all produce the same no-data message.
                case ObjectProviderException.ErrorCodes.NoData:
                case ObjectProviderException.ErrorCodes.SourceNotFound:
                case ObjectProviderException.ErrorCodes.LocateDataSourceReturnsNoData:
                    return CommonResources.ObjectProviderException_NoData;
                case ObjectProviderException.ErrorCodes.CommandTextIsEmpty:
                    return CommonResources.ObjectProvider_CommandTextInvalid;
                default:
                    return e.Message;
            }
        }

        private static string GetDataSetProviderMessage(DataSetProviderException e)
        {
            switch (e.ErrorCode)
            {
                case DataSetProviderException.ErrorCodes.SourceNotFound:
                case DataSetProviderException.ErrorCodes.LocateDataSourceReturnsNoData:
                    return CommonResources.DataSetProviderException_NoData;
                case DataSetProviderException.ErrorCodes.MainTableIsNotFound:
                    return CommonResources.DataSetProviderException_NotSpecifiedMainTable;
                default:
                    return e.Message;
            }
        }

        private static string GetExcelDataProviderMessage(DataException e)
        {
            // The Excel error code is carried as a string under "ErrorCode" in Data. A missing
            // entry, a non-string value or an unlisted string all skip to e.Message. For example,
            // "InvalidKeyInConnectionString" yields the data-source-not-found text and, unlike the
            // XML and JSON helpers, does not report the key.
            if (TryGetValue(e.Data, "ErrorCode", out var value) && value is string errorCode)
            {
                switch (errorCode)
                {
                    case "LocateDataSourceReturnsNoData":
                    case "SourceNotFound":
                    case "InvalidKeyInConnectionString":
                        return CommonResources.ExcelDataProviderException_DataSourceNotFound;
                    case "CommandTextIsEmpty":
                        return CommonResources.ExcelDataProviderException_CommandTextIsEmpty;
                    case "ConnectionStringIsEmpty":
                        return CommonResources.ConnectionStringIsEmpty;
                    case "InvalidQuery":
                        return CommonResources.ExcelDataProviderException_InvalidQuery;
                    case "BookOpeningFailed":
                        return CommonResources.ExcelDataProviderException_BookOpeningFailed;
                    case "NoDataSource":
                        return CommonResources.ExcelDataProviderException_NoDataSource;
                }
            }

            return e.Message;
        }

        private static string GetDataBindingMessage(DataBindingException exception)
        {
            switch (exception.ErrorCode)
            {
                case DataBindingException.ErrorCodes.DataReadingError:
                    return CommonResources.DataBindingException_DataReadingFailed;
                case DataBindingException.ErrorCodes.InvalidConnection:
                    return CommonResources.DataBindingException_OpenConnectionFailed;
                case DataBindingException.ErrorCodes.InvalidValue:
                    return CommonResources.DataBindingException_FieldDataReadingFailed;
            }

            // Unlisted error codes get the generic DataBindingException text and never the
            // exception's own Message, unlike the provider helpers.
            return CommonResources.DataBindingException;
        }

        private static string GetJsonDataSourceMessage(JsonDataSourceException exception)
        {
            // Both conditions must hold. With the IncorrectRecordsetPattern code but no "JsonPath"
            // entry in Data, the exception's Message is returned instead of the formatted text.
            return exception.ErrorCode == JsonDataSourceException.ErrorCodes.IncorrectRecordsetPattern && TryGetValue(exception.Data, "JsonPath", out var jsonPath)
                ? string.Format(CommonResources.RecordsetPatternIncorrect, jsonPath)
                : exception.Message;
        }

        private static string GetXMLDataSourceMessage(XmlDataSourceException exception)
        {
            switch (exception.ErrorCode)
            {
                case XmlDataSourceException.ErrorCodes.EmptyFileURL:
                    // These two codes take their text from Resources rather than CommonResources.
                    return Resources.DataSourcesException3;
                case XmlDataSourceException.ErrorCodes.EmptyRecordsetPattern:
                    return Resources.DataSourcesException4;
                // The stored "RecordsetPattern" value is formatted into the same
                // RecordsetPatternIncorrect text used for JSON paths.
                case XmlDataSourceException.ErrorCodes.IncorrectRecordsetPattern when TryGetValue(exception.Data, "RecordsetPattern", out var pattern):
                    return string.Format(CommonResources.RecordsetPatternIncorrect, pattern);
                default:
                    return exception.Message;
            }
        }

        /// <summary>
        /// Returns false for a null dictionary or an absent key, so callers' when guards and
        /// conditions fall through to their defaults. A key that is present with a null value
        /// returns true with value null. string.Format then inserts empty text, while the Excel
        /// helper's string test rejects it.
        /// </summary>
        private static bool TryGetValue(System.Collections.IDictionary dictionary, string key, out object value)
        {
            if (dictionary == null || !dictionary.Contains(key))
            {
                value = null;
                return false;
            }
            value = dictionary[key];
            return true;
        }
    }
}
