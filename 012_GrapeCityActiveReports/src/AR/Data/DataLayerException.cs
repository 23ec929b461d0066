/*
 * Turns an exception raised while loading report data into a ReportDataException whose detail text
 * is a localized message chosen by exception type and error code. WrapException is the entry
 * point, and GetDetailsMessage dispatches by pattern matching: first to the provider-level
 * exceptions, then to the data-source and binding exceptions, and finally to a generic
 * reading-error text. Each per-type helper maps known error codes to resource strings. Some
 * helpers fill a string with a value taken from the exception's Data dictionary through
 * TryGetValue. For unknown codes most helpers fall back to the exception's own Message.
 */
using System;
using System.Collections;
using System.ComponentModel;
using GrapeCity.ActiveReports.Data.DataLayer;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using GrapeCity.BI.Data.DataProviders.DataSet;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.ObjectDataSource;
using GrapeCity.BI.Data.DataProviders.Xml;

namespace GrapeCity.ActiveReports.AR.Data
{
	using System.Data;
	using GrapeCity.ActiveReports.Data;
	using GrapeCity.ActiveReports.Rendering.DataProcessing;

	/// <summary>
	/// The DataLayerException class.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	static class DataLayerException
	{

		/// <summary>
		/// The top-level message is the same data-binding-failed text for every exception; only the
		/// details string varies. The original exception is passed as the inner exception, so its
		/// type and stack trace stay reachable.
		/// </summary>
		internal static ReportDataException WrapException(Exception exception)
		{
			return new ReportDataException(CommonResources.ReportException_DataBindingFailed, GetDetailsMessage(exception), exception);
		}

		private static string GetDetailsMessage(Exception exception)
		{
			// Cases are tested top to bottom and the first match wins. If a listed type derives
			// from another listed type, the more general case must not be moved above it.
			switch (exception)
			{
				case XmlDataProviderException exc1:
					return GetXmlDataProviderMessage(exc1);
				case JsonDataProviderException exc2:
					return GetJsonDataProviderMessage(exc2);
				case ObjectProviderException exc3:
					return GetObjectProviderMessage(exc3);
				case DataSetProviderException exc4:
					return GetDataSetProviderMessage(exc4);

				// The match is on the runtime type's simple name, so any DataException subclass
				// with exactly that name takes this route whatever its namespace. A subclass with
				// a different name falls through to the nested switch.
				case DataException exc5 when exc5.GetType().Name == "ExcelDataProviderException":
					return GetExcelDataProviderMessage(exc5);

				default:
				// This is reached only when no provider case matched. An exception of any unlisted
				// type ends at the common data-reading-error text, never at its own Message.
				switch (exception)
				{
					case DataBindingException exc:
						return GetDataBindingMessage(exc);
					case DataSetLayerException exc:
						return GetDataSetLayerMessage(exc);
					case JsonDataSourceException exc:
						return GetJsonDataSourceMessage(exc);
					case XmlDataSourceException exc:
						return GetXMLDataSourceMessage(exc);
					case DbDataSourceException exc:
						return GetDbDataSourceMessage(exc);
    				default:
						return CommonResources.DataLayerException_CommonDataReadingError;
				}
			}
		}

		private static string GetDbDataSourceMessage(
			DbDataSourceException dbDataSourceException)
		{
			// Only an unknown provider gets a specific message. The provider name is read from
			// Data by the indexer directly, not through TryGetValue. Every other code gets the
			// common reading-error text.
			if (dbDataSourceException.ErrorCode ==
			    DbDataSourceException.ErrorCodes.DataProviderUnknown)
			{
				return string.Format(GrapeCity.ActiveReports.ReportsCore
					.AssemblyResources.CommonResources.DataProviderNotFound,
					dbDataSourceException.Data["DataProvider"]);
			}

			return CommonResources.DataLayerException_CommonDataReadingError;
		}

		private static string GetDataSetLayerMessage(DataSetLayerException dataSet)
		{
			return string.Format(CommonResources.DataLayerException_DataMemberNotFound, dataSet.DataMember);
		}

		private static string GetXmlDataProviderMessage(XmlDataProviderException e)
		{
			// A failed connection and a missing source share one "not accessible" message.
			switch (e.ErrorCode)
			{
				case XmlDataProviderException.ErrorCodes.ConnectionFailed:
				case XmlDataProviderException.ErrorCodes.SourceNotFound:
					return CommonResources.XmlDataProviderException_DataSourceIsNotAccessible;
				case XmlDataProviderException.ErrorCodes.ConnectionStringIsEmpty:
					if (TryGetValue(e.Data, "Key", out var invalidKey))
						return string.Format(
							CommonResources.InvalidKeyInConnectionString,
							invalidKey);
					// When the Key entry is absent, the break leads to the raw exception Message
					// below.
					break;
				case XmlDataProviderException.ErrorCodes.CommandTextIsEmpty:
					return CommonResources.XmlDataProviderException_CommandTextIsEmpty;
				case XmlDataProviderException.ErrorCodes.XmlDataIsInvalid:
					return CommonResources.XmlDataProviderException_XmlDataIsInvalid;
			}
			return e.Message;
		}

		private static string GetJsonDataProviderMessage(JsonDataProviderException e)
		{
			// If IncorrectConnection has no Key entry in Data, it falls through to e.Message, as
			// do unlisted codes.
			switch (e.ErrorCode)
			{
				case JsonDataProviderException.ErrorCodes.NoCommandText:
					return CommonResources.JsonDataProviderException_CommandTextIsEmpty;
				case JsonDataProviderException.ErrorCodes.FileDoesNotExist:
				case JsonDataProviderException.ErrorCodes.NoConnection:
				case JsonDataProviderException.ErrorCodes.RequestCreationFailed:
					return CommonResources.JsonDataProviderException_SourceNotFound;
				case JsonDataProviderException.ErrorCodes.JsonDataValidationFailed:
					return CommonResources.JsonDataProviderException_DataIsInvalid;
				case JsonDataProviderException.ErrorCodes.ProcessingFailed:
					return CommonResources.DataBindingException;
				case JsonDataProviderException.ErrorCodes.IncorrectConnection:
					if (TryGetValue(e.Data, "Key", out var invalidKey))
						return string.Format(
							CommonResources.InvalidKeyInConnectionString,
							invalidKey);
					break;

			}
			return e.Message;
		}

		private static string GetObjectProviderMessage(ObjectProviderException e)
		{
			// Three distinct setup failures are reported to the user as the same no-data text.
			switch (e.ErrorCode)
			{
				case ObjectProviderException.ErrorCodes.StaticMethodAssembly:
				case ObjectProviderException.ErrorCodes.ConnectionStringIsEmpty:
				case ObjectProviderException.ErrorCodes.NoBoundObject:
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
				case DataSetProviderException.ErrorCodes.ConnectionStringIsEmpty:
				case DataSetProviderException.ErrorCodes.SourceNotFound:
					return CommonResources.DataSetProviderException_NoData;
				case DataSetProviderException.ErrorCodes.MainTableIsEmpty:
					return CommonResources.DataSetProviderException_NotSpecifiedMainTable;
				default:
					return e.Message;
			}
		}

		private static string GetExcelDataProviderMessage(DataException e)
		{
			// The error code travels as a string in Data rather than as a typed property. A
			// missing entry or a non-string value yields the raw Message. For example,
			// Data["ErrorCode"] = "InvalidKeyInConnectionString" gives the data-source-not-found
			// text, not a formatted key message as in the XML and JSON helpers.
			if (TryGetValue(e.Data, "ErrorCode", out var object_error_code)
			    && object_error_code is string error_code)
			{
				switch (error_code)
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
					default:
						return e.Message;
				}
			}
			return e.Message;
		}

		private static string GetDataBindingMessage(DataBindingException exception)
		{
			// Unlike the other helpers, unknown codes get a generic binding message instead of the
			// exception's Message.
			switch (exception.ErrorCode)
			{
				case DataBindingException.ErrorCodes.DataReadingFailed:
					return CommonResources.DataBindingException_DataReadingFailed;
				case DataBindingException.ErrorCodes.OpenConnectionFailed:
					return CommonResources.DataBindingException_OpenConnectionFailed;
				case DataBindingException.ErrorCodes.FieldDataReadingFailed:
					return CommonResources.DataBindingException_FieldDataReadingFailed;
				default:
					return CommonResources.DataBindingException;
			}
		}

		private static string GetJsonDataSourceMessage(JsonDataSourceException exception)
		{
			// Both conditions must hold. An incorrect pattern without a JsonPath entry in Data
			// returns the raw Message.
			if (exception.ErrorCode == JsonDataSourceException.ErrorCodes.IncorrectRecordsetPattern &&
			    TryGetValue(exception.Data, "JsonPath", out var path))
			    return string.Format(CommonResources.RecordsetPatternIncorrect, path);

			return exception.Message;
		}

		private static string GetXMLDataSourceMessage(XmlDataSourceException exception)
		{
			switch (exception.ErrorCode)
			{
				// The first two codes take their text from Resources instead of CommonResources.
				case XmlDataSourceException.ErrorCodes.EmptyFileURL:
					return Resources.DataSourcesException3;
				case XmlDataSourceException.ErrorCodes.EmptyRecordsetPattern:
					return Resources.DataSourcesException4;
				case XmlDataSourceException.ErrorCodes.IncorrectRecordsetPattern:
				{
					// If the RecordsetPattern entry is missing, the break leads to the raw
					// Message.
					if (TryGetValue(exception.Data, "RecordsetPattern", out var pattern))
					    return string.Format(CommonResources.RecordsetPatternIncorrect, pattern);
					break;
				}
			}
			return exception.Message;
		}

		/// <summary>
		/// Checking Contains before indexing lets a key stored with a null value return true, which
		/// keeps it distinct from an absent key. A null dictionary counts as absent.
		/// </summary>
		private static bool TryGetValue(IDictionary dictionary, string key, out object value)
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
