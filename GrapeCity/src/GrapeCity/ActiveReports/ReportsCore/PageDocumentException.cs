/*
 * Converts exceptions raised by report processing stages and data providers into ReportException
 * objects that carry a message from the CommonResources strings and a ReportProcessingError code.
 * Each public method takes one source exception type and switches on that type's own error code.
 * It fills format placeholders from named entries of the source's Data dictionary and in most
 * cases keeps the source as the inner exception. Codes with no case fall back to the source
 * message and a default code chosen per method. DataProviderException picks the XML, JSON, Excel
 * or generic handler from the runtime type, and every method returns the new exception rather than
 * throwing it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Layout;
using GrapeCity.BI.Data.DataProviders.DataSet;
using GrapeCity.BI.Data.DataProviders.Json;
using GrapeCity.BI.Data.DataProviders.ObjectDataSource;
using GrapeCity.BI.Data.DataProviders.Xml;
using AssemblyResources = GrapeCity.ActiveReports.ReportsCore.AssemblyResources;

// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports.ReportsCore
{
	/// <summary>
	/// This class is used to wrap the exceptions raised during report processing.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
	public static class PageDocumentException
	{
		/// <summary>
		/// The exception that indicates an unexpected error occured.
		/// </summary>
		public static ReportException UnexpectedError(Exception eUnexpected)
		{
			// The original message is inserted into the resource format string, so the caller sees
			// both the generic wording and the underlying cause. The source stays attached as the
			// inner exception, and the code is always InternalError.
			return new ReportException(string.Format(AssemblyResources.CommonResources.UnexpectedErrorOccuredFormat, eUnexpected.Message), eUnexpected)
			{
				ErrorCode = ReportProcessingError.InternalError,
			};
		}

		/// <summary>
		/// The exception that indicates a <see cref="DataBuilderException"/> error occured.
		/// </summary>
		public static Exception DataBuilderException(DataBuilderException e)
		{
			// Each known builder code maps to its own ReportProcessingError, so callers can branch
			// on ErrorCode instead of parsing the message. Any other code drops to the generic
			// InternalError result at the end.
			switch (e.ErrorCode)
			{
				case global::GrapeCity.ActiveReports.Rendering.DataBuilderException.ErrorCodes.NoDataSets:
					return new ReportException(AssemblyResources.CommonResources.NoDataSetsError, e)
					{
						ErrorCode = ReportProcessingError.NoDataSets
					};
				case global::GrapeCity.ActiveReports.Rendering.DataBuilderException.ErrorCodes.SubreportNotFound:
					// Unlike the other cases in this switch, this one passes no inner exception,
					// so the builder exception does not travel with the result.
					return new ReportException(AssemblyResources.CommonResources.SubreportNotFoundError)
					{
						ErrorCode = ReportProcessingError.SubreportNotFound
					};
				case global::GrapeCity.ActiveReports.Rendering.DataBuilderException.ErrorCodes.DataSetNotFound:
					// The dataset name comes from the "DataSetName" Data entry. If that entry is
					// absent, the indexer yields null and string.Format leaves the placeholder
					// empty.
					return new ReportException(string.Format(AssemblyResources.CommonResources.DataSetNotFoundFormatError, e.Data["DataSetName"]), e)
					{
						ErrorCode = ReportProcessingError.DataSetNotFound
					};
				case global::GrapeCity.ActiveReports.Rendering.DataBuilderException.ErrorCodes.DataSetNotSpecified:
					return new ReportException(AssemblyResources.CommonResources.DataSetNotSpecifiedError, e)
					{
						ErrorCode = ReportProcessingError.DataSetNotSpecified
					};
				case global::GrapeCity.ActiveReports.Rendering.DataBuilderException.ErrorCodes.SubreportNotSpecified:
					// This case reuses the SubreportNotFound processing code, so callers cannot
					// tell a missing subreport from an unspecified one by ErrorCode alone; only
					// the message differs.
					return new ReportException(string.Format(AssemblyResources.CommonResources.SubreportNotSpecifiedError, e.Data["Subreport"]), e)
					{
						ErrorCode = ReportProcessingError.SubreportNotFound
					};
				case global::GrapeCity.ActiveReports.Rendering.DataBuilderException.ErrorCodes.CyclicSubreportReferences:
					return new ReportException(AssemblyResources.CommonResources.CyclicSubreportReferences, e)
					{
						ErrorCode = ReportProcessingError.CyclicSubreportReferences
					};
			}

			// Unknown builder codes keep the builder's own message and are classed as
			// InternalError rather than as a report problem.
			return new ReportException(e.Message, e) {ErrorCode = ReportProcessingError.InternalError};
		}

		/// <summary>
		/// Applies the optional "Argument" entry of a Data dictionary to a resource format. Without
		/// that key the format is returned as it is, so any placeholder such as {0} appears
		/// literally in the message instead of throwing a FormatException for a missing argument.
		/// </summary>
		private static string FormatDataProcessingError(string format, IDictionary data)
		{
			if (!data.Contains("Argument"))
			{
				return format;
			}
			// Example: with format "Provider '{0}' not found" and Data["Argument"] = "Xml", the
			// result is "Provider 'Xml' not found".
			return string.Format(format, data["Argument"]);
		}

		/// <summary>
		/// The exception that indicates a <see cref="DataProcessingException"/> error occured.
		/// </summary>
		public static Exception DataProcessingException(DataProcessingException e)
		{
			// The two provider codes map to InvalidReport, and a shared data source that fails to
			// load maps to InvalidSharedDataSource. All three build their message through
			// FormatDataProcessingError, so a missing "Argument" entry still produces a message.
			switch (e.ErrorCode)
			{
				case global::GrapeCity.ActiveReports.Rendering.DataProcessingException.ErrorCodes.DataProviderNotFound:
					return new ReportException(FormatDataProcessingError(AssemblyResources.CommonResources.DataProviderNotFound, e.Data), e)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
				case global::GrapeCity.ActiveReports.Rendering.DataProcessingException.ErrorCodes.DataProviderNotSpecified:
					return new ReportException(FormatDataProcessingError(AssemblyResources.CommonResources.DataProviderNotSpecified, e.Data), e)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
				case global::GrapeCity.ActiveReports.Rendering.DataProcessingException.ErrorCodes.SharedDataSourceNotLoaded:
					return new ReportException(FormatDataProcessingError(AssemblyResources.CommonResources.SharedDataSourceNotLoaded, e.Data), e)
					{
						ErrorCode = ReportProcessingError.InvalidSharedDataSource
					};
			}

			// Processing codes with no case are treated as internal failures and keep the
			// provider's message.
			return new ReportException(e.Message, e) {ErrorCode = ReportProcessingError.InternalError};
		}

		/// <summary>
		/// The exception that indicates a <see cref="JsonDataProviderException"/> error occured.
		/// </summary>
		public static ReportException JsonDataProviderException(JsonDataProviderException e)
		{
			// All recognised JSON provider codes are reported as InvalidReport, because they
			// describe a faulty connection string or command rather than a failure inside the
			// engine.
			switch (e.ErrorCode)
			{
				case GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.CommandTextIsEmpty:
					return new ReportException(AssemblyResources.CommonResources.CommandTextIsEmpty, e)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
				case GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.JsonDataSourceNotFound:
					return new ReportException(AssemblyResources.CommonResources.JsonDataSourceNotFound, e)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
				case GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.InvalidKeyInConnectionString:
					// The offending connection-string key is read from Data["Key"] and inserted
					// into the message.
					return new ReportException(string.Format(AssemblyResources.CommonResources.InvalidKeyInConnectionString, e.Data["Key"]), e)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
			}

			// An unrecognised JSON code falls back to InternalError with the provider's own
			// message.
			return new ReportException(e.Message, e) { ErrorCode = ReportProcessingError.InternalError };
		}

		/// <summary>
		/// The exception that indicates a <see cref="System.Data.DataException"/> error occured.
		/// </summary>
		public static ReportException ExcelDataProviderException(DataException e)
		{
			// Excel errors arrive as a plain DataException, so the code is read as a string from
			// Data["ErrorCode"] rather than from a typed enum. A missing entry, or one that is not
			// a string, yields null, matches no case, and reaches the fallback.
			switch (e.Data["ErrorCode"] as string)
			{
				case "SourceNotFound":
					// Data["Source"] supplies the name of the workbook source that could not be
					// found.
					return new ReportException(string.Format(AssemblyResources.CommonResources.ExcelDataSourceNotFound, e.Data["Source"]), e)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
				case "CommandTextIsEmpty":
					return new ReportException(AssemblyResources.CommonResources.CommandTextIsEmpty, e)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
				case "LocateDataSourceReturnsNoData":
					// This case and the ConnectionStringIsEmpty case build the result without an
					// inner exception, so only the resource message is kept.
					return new ReportException(AssemblyResources.CommonResources.NoDataNoLocateDataSource)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
				case "ConnectionStringIsEmpty":
					return new ReportException(AssemblyResources.CommonResources.ConnectionStringIsEmpty)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};

			}

			// Excel error strings with no case become InternalError and carry the provider
			// message.
			return new ReportException(e.Message, e) {ErrorCode = ReportProcessingError.InternalError};
		}

		/// <summary>
		/// The exception that indicates a <see cref="EraConfigurationException"/> error occured.
		/// </summary>
		public static ReportException EraConfigurationException(EraConfigurationException e)
		{
			// Era configuration problems are split by severity. A value that does not match the
			// pattern is reported as InvalidReport, while the start-date, shortcut-key and
			// duplicate-date errors are reported as InternalError.
			switch (e.ErrorCode)
			{
				case global::GrapeCity.ActiveReports.Rendering.EraConfigurationException.ErrorCodes.ValueNotMatchPattern:
					// For a pattern mismatch the era exception's own message is reused as it is,
					// with no resource string.
					return new ReportException(e.Message, e)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
				case global::GrapeCity.ActiveReports.Rendering.EraConfigurationException.ErrorCodes.InvalidStartDateFormat:
					return new ReportException(AssemblyResources.CommonResources.InvalidStartDateFormat, e)
					{
						ErrorCode = ReportProcessingError.InternalError
					};
				case global::GrapeCity.ActiveReports.Rendering.EraConfigurationException.ErrorCodes.EmptyShortcutKey:
					return new ReportException(string.Format(AssemblyResources.CommonResources.EmptyShortcutKey, e.Data["Era"]), e)
					{
						ErrorCode = ReportProcessingError.InternalError
					};
				case global::GrapeCity.ActiveReports.Rendering.EraConfigurationException.ErrorCodes.DuplicateStartDates:
					// Both era names are read from Data["Era1"] and Data["Era2"] so that the
					// message can name the pair whose start dates collide.
					return new ReportException(string.Format(AssemblyResources.CommonResources.DuplicateStartDates, e.Data["Era1"], e.Data["Era2"]), e)
					{
						ErrorCode = ReportProcessingError.InternalError
					};
			}

			// Any other era code is treated as InternalError with the source message.
			return new ReportException(e.Message, e) { ErrorCode = ReportProcessingError.InternalError };
		}

		/// <summary>
		/// The exception that indicates a <see cref="LayoutException"/> error occured.
		/// </summary>
		public static ReportException LayoutException(LayoutException e)
		{
			// Layout failures default to InvalidReport, including unknown codes. Only
			// InfinitePages receives a dedicated processing code.
			switch (e.ErrorCode)
			{
				case global::GrapeCity.ActiveReports.Rendering.Layout.LayoutException.ErrorCodes.SubreportTooSmall:
					// The message is formatted with the subreport name and the owning report name.
					// ErrorData also exposes the subreport name on its own, so callers can read it
					// without parsing the message. The cast throws if the entry is present but is
					// not a string.
					return new ReportException(string.Format(AssemblyResources.CommonResources.SubreportTooSmall, e.Data["Subreport"], e.Data["Report"]), e)
					{
						ErrorCode = ReportProcessingError.InvalidReport,
						ErrorData = new[] {(string) e.Data["Subreport"]}
					};
				case global::GrapeCity.ActiveReports.Rendering.Layout.LayoutException.ErrorCodes.InfinitePages:
					return new ReportException(AssemblyResources.CommonResources.InfinitePages, e)
					{
						ErrorCode = ReportProcessingError.InfinitePages
					};
				case global::GrapeCity.ActiveReports.Rendering.Layout.LayoutException.ErrorCodes.InvalidColumnSpacing:
					// Convert.ToString turns a missing ColumnWidth entry into an empty string and
					// a numeric width into its text, so ErrorData always holds a string here.
					return new ReportException(AssemblyResources.CommonResources.InvalidColumnSpacingError, e)
					{
						ErrorCode = ReportProcessingError.InvalidReport,
						ErrorData = new[] {Convert.ToString(e.Data["ColumnWidth"])}
					};
			}

			// A layout code with no case keeps the layout message and is classed as InvalidReport.
			return new ReportException(e.Message, e) { ErrorCode = ReportProcessingError.InvalidReport };
		}

		/// <summary>
		/// The exception that indicates a <see cref="ReportParameterException"/> error occured.
		/// </summary>
		public static ReportException ReportParameterException(ReportParameterException e)
		{
			// Each parameter code maps one-to-one onto a ReportProcessingError of the same name,
			// and each message comes straight from the resources with no formatting arguments.
			switch (e.ErrorCode)
			{
				case global::GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.BlankValueAssignedToNonBlankParameter:
					return new ReportException(AssemblyResources.CommonResources.BlankValueAssignedToNonBlankParameter, e)
					{
						ErrorCode = ReportProcessingError.BlankValueAssignedToNonBlankParameter
					};
				case global::GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.CyclicParameter:
					return new ReportException(AssemblyResources.CommonResources.CyclicParameter, e)
					{
						ErrorCode = ReportProcessingError.CyclicParameter
					};
				case global::GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.InvalidDataTypeForParameter:
					return new ReportException(AssemblyResources.CommonResources.InvalidDataTypeForParameter, e)
					{
						ErrorCode = ReportProcessingError.InvalidDataTypeForParameter
					};
				case global::GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.NullValueAssignedToNonNullableParameter:
					return new ReportException(AssemblyResources.CommonResources.NullValueAssignedToNonNullableParameter, e)
					{
						ErrorCode = ReportProcessingError.NullValueAssignedToNonNullableParameter
					};
				case global::GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.ParameterNotValidated:
					return new ReportException(AssemblyResources.CommonResources.ParameterNotValidated, e)
					{
						ErrorCode = ReportProcessingError.ParameterNotValidated
					};
				case global::GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.ParameterValueIsNotValid:
					return new ReportException(AssemblyResources.CommonResources.ParameterValueIsNotValid, e)
					{
						ErrorCode = ReportProcessingError.ParameterValueIsNotValid
					};
			}

			// Unknown parameter codes default to InvalidReport instead of InternalError.
			return new ReportException(e.Message, e) { ErrorCode = ReportProcessingError.InvalidReport };
		}

		/// <summary>
		/// The exception that indicates a <see cref="ValidationReportException"/> error occured.
		/// </summary>
		public static ReportException ValidationReportException(ValidationReportException e)
		{
			// Validation results are built without an ErrorCode, so every matched case keeps the
			// default value of ReportException's ErrorCode; only the fallback at the end sets
			// InvalidReport explicitly. The messages draw their arguments from Data keys whose
			// names differ between cases.
			switch (e.ErrorCode)
			{
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.BadReportItemName:
					return new ReportException(string.Format(AssemblyResources.CommonResources.BadReportItemName, e.Data["Name"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.CircularReferenceFromAnother:
					return new ReportException(string.Format(AssemblyResources.CommonResources.CircularReferenceFromAnother, e.Data["circularChain"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.CircularReferenceToItself:
					return new ReportException(string.Format(AssemblyResources.CommonResources.CircularReferenceToItself, e.Data["Name"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.DataRegionMissingDataSetName:
					return new ReportException(string.Format(AssemblyResources.CommonResources.DataRegionMissingDataSetName, e.Data["DataRegionName"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidActionControlInPageHeaderFooter:
					return new ReportException(string.Format(AssemblyResources.CommonResources.InvalidActionControlInPageHeaderFooter, e.Data["Name"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidCustomDataDataGrouping:
					return new ReportException(AssemblyResources.CommonResources.InvalidCustomDataDataGrouping, e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidDataRegionDataSetName:
					// A FixedPage region receives its own message, which names only the dataset.
					// Any other region type receives the general message naming both the region
					// and the dataset.
					if (e.Data["DataRegionType"] == typeof(GrapeCity.ActiveReports.PageReportModel.FixedPage).Name)
					{
						return new ReportException(string.Format(AssemblyResources.CommonResources.InvalidFixedPageDataSetName, e.Data["DataSetName"]), e);
					}
					return new ReportException(string.Format(AssemblyResources.CommonResources.InvalidDataRegionDataSetName, e.Data["DataRegionName"], e.Data["DataSetName"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidDataRegionName:
					return new ReportException(string.Format(AssemblyResources.CommonResources.InvalidDataRegionName, e.Data["DataRegionName"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidToggleControlInPageHeaderFooter:
					return new ReportException(string.Format(AssemblyResources.CommonResources.InvalidToggleControlInPageHeaderFooter, e.Data["Name"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidToggleItemReference:
					return new ReportException(string.Format(AssemblyResources.CommonResources.InvalidToggleItemReference, e.Data["Name"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidUserSortSortExpressionNoScope:
					return new ReportException(AssemblyResources.CommonResources.InvalidUserSortSortExpressionNoScope, e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidUsingPageNumberReference:
					var message = AssemblyResources.CommonResources.InvalidUsingPageNumberReference;
					// The Data entry must be a string array. It is passed as the whole params
					// argument list, so with {"A", "B"} the {0} placeholder receives "A" and {1}
					// receives "B". A value of any other type makes the cast throw.
					var messageArgs = (string[]) e.Data["resourceArgs"];
					return new ReportException(string.Format(message, messageArgs), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidUsingReportItemReference:
					return new ReportException(string.Format(AssemblyResources.CommonResources.InvalidUsingReportItemReference, e.Data["Name"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.MissingRequiredElement:
					// The owner element and the missing child element are inserted in that order,
					// as the two placeholders of the resource string.
					return new ReportException(string.Format(AssemblyResources.CommonResources.MissingRequiredElement, e.Data["owner"], e.Data["missingElement"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.OverflowHeightTooSmall:
					return new ReportException(string.Format(AssemblyResources.CommonResources.OverflowHeightTooSmall, e.Data["OverflowName"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.OverflowWidthTooSmall:
					return new ReportException(string.Format(AssemblyResources.CommonResources.OverflowWidthTooSmall, e.Data["OverflowName"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.ReportItemExpressionReferenceMustBeInScope:
					return new ReportException(string.Format(AssemblyResources.CommonResources.ReportItemExpressionReferenceMustBeInScope, e.Data["componentName"], e.Data["referencedReportItem"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.ReportItemExpressionReferenceShouldNotContainOtherReferences:
					return new ReportException(string.Format(AssemblyResources.CommonResources.ReportItemExpressionReferenceShouldNotContainOtherReferences, e.Data["componentName"], e.Data["referencedReportItem"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidGroupingName:
					return new ReportException(string.Format(AssemblyResources.CommonResources.InvalidGroupingName, e.Data["groupName"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidGroupingParent:
					return new ReportException(string.Format(AssemblyResources.CommonResources.InvalidGroupingParent, e.Data["groupName"]), e);
				case global::GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.DataRegionWithNoGrouping:
					return new ReportException(string.Format(AssemblyResources.CommonResources.DataRegionWithNoGrouping, e.Data["region"]), e);
			}

			// Validation codes with no case are reported with the validator's message and
			// InvalidReport.
			return new ReportException(e.Message, e) {ErrorCode = ReportProcessingError.InvalidReport};
		}

		/// <summary>
		/// The exception that indicates a <see cref="DataSetProviderException"/> error occured.
		/// </summary>
		public static ReportException DataSetProviderException(DataSetProviderException e)
		{
			// Every recognised DataSet provider code is classed as InvalidData, pointing at
			// missing data or a missing main table rather than at the report definition.
			switch (e.ErrorCode)
			{
				case global::GrapeCity.BI.Data.DataProviders.DataSet.DataSetProviderException.ErrorCodes.DataSetProviderNoDataNoLocateDataSource:
					return new ReportException(AssemblyResources.CommonResources.NoDataNoLocateDataSource, e)
					{
						ErrorCode = ReportProcessingError.InvalidData
					};
				case global::GrapeCity.BI.Data.DataProviders.DataSet.DataSetProviderException.ErrorCodes.DataSetProviderNoData:
					return new ReportException(AssemblyResources.CommonResources.DataSetProviderNoData, e)
					{
						ErrorCode = ReportProcessingError.InvalidData
					};
				case global::GrapeCity.BI.Data.DataProviders.DataSet.DataSetProviderException.ErrorCodes.DataSetProviderNotSpecifiedMainTable:
					return new ReportException(AssemblyResources.CommonResources.DataSetProviderNotSpecifiedMainTable, e)
					{
						ErrorCode = ReportProcessingError.InvalidData
					};
			}

			// An unrecognised DataSet provider code falls back to InvalidReport with the provider
			// message.
			return new ReportException(e.Message, e) { ErrorCode = ReportProcessingError.InvalidReport };
		}

		/// <summary>
		/// The exception that indicates a <see cref="ObjectProviderException"/> error occured.
		/// </summary>
		public static ReportException ObjectProviderException(ObjectProviderException e)
		{
			// Every recognised object provider code is likewise classed as InvalidData. The
			// NoDataNoLocateDataSource case shares its resource message with the DataSet and Excel
			// handlers.
			switch (e.ErrorCode)
			{
				case global::GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectProviderException.ErrorCodes.ObjectProviderNoDataNoLocateDataSource:
					return new ReportException(AssemblyResources.CommonResources.NoDataNoLocateDataSource, e)
					{
						ErrorCode = ReportProcessingError.InvalidData
					};
				case global::GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectProviderException.ErrorCodes.ObjectProviderNoData:
					return new ReportException(AssemblyResources.CommonResources.ObjectProviderNoData, e)
					{
						ErrorCode = ReportProcessingError.InvalidData
					};
				case global::GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectProviderException.ErrorCodes.ObjectProviderDoesNotSupportIEnumerable:
					return new ReportException(AssemblyResources.CommonResources.ObjectProviderDoesNotSupportIEnumerable, e)
					{
						ErrorCode = ReportProcessingError.InvalidData
					};
				case global::GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectProviderException.ErrorCodes.ObjectProviderCommandTextInvalid:
					return new ReportException(AssemblyResources.CommonResources.ObjectProviderCommandTextInvalid, e)
					{
						ErrorCode = ReportProcessingError.InvalidData
					};
			}

			// An unrecognised object provider code falls back to InvalidReport with the provider
			// message.
			return new ReportException(e.Message, e) { ErrorCode = ReportProcessingError.InvalidReport };
		}

		/// <summary>
		/// The exception that indicates a <see cref="DataException"/> error occured.
		/// </summary>
		public static Exception DataProviderException(DataException dataException)
		{
			Exception exception;
			// The type patterns are tested in order, XML first and then JSON. Anything else goes
			// to the default branch, which looks for the Excel provider by name.
			switch (dataException)
			{
				case XmlDataProviderException exceptionXmlDataProvider:
					exception = XmlDataProvider(exceptionXmlDataProvider);
					break;
				case JsonDataProviderException exceptionJsonDataProvider:
					exception = JsonDataProviderException(exceptionJsonDataProvider);
					break;
				default:
					// The Excel provider is recognised by the exact runtime type name, not by a
					// type pattern. A subclass with a different name therefore goes to the generic
					// InvalidData wrapper instead of the Excel mapping.
					if (dataException?.GetType().Name == "ExcelDataProviderException")
					{
						exception = ExcelDataProviderException(dataException);
					}
					else
					{
						// Data exceptions from any other provider keep their own message and are
						// classed as InvalidData.
						exception = InvalidDataException(dataException);
					}

					break;
			}

			return exception;
		}

		/// <summary>
		/// The exception that indicates a <see cref="ReportStoreException"/> error occured.
		/// </summary>
		public static ReportException ReportStoreException(ReportStoreException e)
		{
			ReportException exception;
			// Library lookups use the Code property and the Errors enum rather than ErrorCode. All
			// four recognised codes map to InvalidLibrary, and each fills its placeholders from
			// the "Library", "ReportItem" or "ReportPart" Data entries.
			switch (e.Code)
			{
				case global::GrapeCity.ActiveReports.Rendering.ReportStoreException.Errors.LibraryNotFound:
					exception = new ReportException(string.Format(AssemblyResources.CommonResources.LibraryNotFound, e.Data["Library"]), e)
					{
						ErrorCode = ReportProcessingError.InvalidLibrary
					};
					break;
				case global::GrapeCity.ActiveReports.Rendering.ReportStoreException.Errors.LibraryReferenceNotFound:
					exception = new ReportException(string.Format(AssemblyResources.CommonResources.LibraryReferenceNotFound, e.Data["Library"]), e)
					{
						ErrorCode = ReportProcessingError.InvalidLibrary
					};
					break;
				case global::GrapeCity.ActiveReports.Rendering.ReportStoreException.Errors.LibraryReportItemNotFound:
					// The report item name and the report part name are inserted in that order, so
					// the message can identify which item is missing from which part.
					exception = new ReportException(string.Format(AssemblyResources.CommonResources.LibraryReportItemNotFound, e.Data["ReportItem"], e.Data["ReportPart"]), e)
					{
						ErrorCode = ReportProcessingError.InvalidLibrary
					};
					break;
				case global::GrapeCity.ActiveReports.Rendering.ReportStoreException.Errors.LibraryReportPartNotFound:
					exception = new ReportException(string.Format(AssemblyResources.CommonResources.LibraryReportPartNotFound, e.Data["ReportPart"]), e)
					{
						ErrorCode = ReportProcessingError.InvalidLibrary
					};
					break;
				default:
					// Any other store error becomes InternalError with the store's own message.
					exception = new ReportException(e.Message, e) { ErrorCode = ReportProcessingError.InternalError };
					break;
			}

			return exception;
		}

		/// <summary>
		/// Shared fallback for data errors: it keeps the source message and inner exception and
		/// sets InvalidData. DataProviderException and XmlDataProvider both use it for codes they
		/// do not recognise.
		/// </summary>
		private static Exception InvalidDataException(Exception e)
		{
			return new ReportException(e.Message, e) { ErrorCode = ReportProcessingError.InvalidData };
		}

		private static Exception XmlDataProvider(XmlDataProviderException e)
		{
			Exception exception;
			// XML provider results set no ErrorCode in the recognised cases, so they keep
			// ReportException's default value. Only unrecognised codes go through
			// InvalidDataException and receive InvalidData.
			switch (e.ErrorCode)
			{

				case XmlDataProviderException.ErrorCodes.ResourceNotFound:
					// Data["Uri"] supplies the resource address that could not be loaded.
					exception = new ReportException(string.Format(AssemblyResources.CommonResources.XmlDataProviderResourceNotFound, e.Data["Uri"]), e);
					break;
				case XmlDataProviderException.ErrorCodes.InvalidKeyInConnectionString:
					exception = new ReportException(string.Format(AssemblyResources.CommonResources.XmlDataProviderInvalidKey, e.Data["Key"]), e);
					break;
				case XmlDataProviderException.ErrorCodes.CommandTextIsEmpty:
					exception = new ReportException(AssemblyResources.CommonResources.XmlDataProviderEmptyCommand, e);
					break;
				default:
					exception = InvalidDataException(e);
					break;
			}

			return exception;
		}

	}
}
