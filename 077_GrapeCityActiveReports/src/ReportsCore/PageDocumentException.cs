/*
 * Turns exceptions raised by data building, data processing, data providers, era configuration,
 * layout, report parameters, RDL validation and the report store into ReportException instances.
 * Each result carries a ReportProcessingError code and a message from CommonResources. Each public
 * method switches on the source exception's error code, picks a resource string, fills its
 * placeholders from the source's Data dictionary, and in most branches keeps the source as the
 * inner exception. The provider message builders serve two paths: public wrappers that pass an
 * empty data set name, and DataBindingFailed, which inspects a binding exception's inner exception
 * and passes that binding's data set name. The class holds no fields, so no state is shared
 * between calls.
 */
using GrapeCity.ActiveReports.Core.Rendering.ReportParameters;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.DataProcessing;
using GrapeCity.ActiveReports.Rendering.Layout;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;

namespace GrapeCity.ActiveReports.ReportsCore
{
	/// <summary>
	/// Factory for build report exceptions.
	/// </summary>
	/// <remarks>
	/// This class should not be used outside this AssemblyInfo.
	/// </remarks>
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public static class PageDocumentException
	{
		/// <summary>
		/// This method will be removed and must not be used outside.
		/// </summary>
		public static ReportException UnexpectedError(Exception eUnexpected)
		{
			// The original message is inserted into the resource format, and the exception is kept
			// as the inner exception.
			return new ReportException(string.Format(CommonResources.UnexpectedErrorOccurredFormat, eUnexpected.Message), eUnexpected)
			{
				ErrorCode = ReportProcessingError.InternalError
			};
		}

		/// <summary>
		/// This method will be removed and must not be used outside.
		/// </summary>
		public static Exception DataBuilderException(DataBuilderException e)
		{
			// Each recognised builder code maps to its own resource text and processing code. Any
			// other code keeps the builder's own message and becomes InternalError.
			switch (e.ErrorCode)
			{
				case GrapeCity.ActiveReports.Rendering.DataBuilderException.ErrorCodes.NoDataSets:
					return new ReportException(CommonResources.NoDataSetsError, e)
					{
						ErrorCode = ReportProcessingError.NoDataSets
					};
				case GrapeCity.ActiveReports.Rendering.DataBuilderException.ErrorCodes.SubreportNotFound:
					// This branch passes no inner exception, so the builder exception is not
					// chained to the result.
					return new ReportException(CommonResources.SubreportNotFoundError)
					{
						ErrorCode = ReportProcessingError.SubreportNotFound
					};
				case GrapeCity.ActiveReports.Rendering.DataBuilderException.ErrorCodes.DataSetNotFound:
					// The data set name comes from Data["DataSetName"]. If the key is absent,
					// string.Format receives null and the placeholder renders as empty text.
					return new ReportException(string.Format(CommonResources.DataSetNotFoundFormatError, e.Data["DataSetName"]), e)
					{
						ErrorCode = ReportProcessingError.DataSetNotFound
					};
				case GrapeCity.ActiveReports.Rendering.DataBuilderException.ErrorCodes.DataSetNotSpecified:
					return new ReportException(CommonResources.DataSetNotSpecifiedError, e)
					{
						ErrorCode = ReportProcessingError.DataSetNotSpecified
					};
				case GrapeCity.ActiveReports.Rendering.DataBuilderException.ErrorCodes.SubreportNotSpecified:
					// A subreport that is not specified gets the same SubreportNotFound processing
					// code as one that cannot be found. The name comes from Data["Subreport"].
					return new ReportException(string.Format(CommonResources.SubreportNotSpecifiedError, e.Data["Subreport"]), e)
					{
						ErrorCode = ReportProcessingError.SubreportNotFound
					};
				case GrapeCity.ActiveReports.Rendering.DataBuilderException.ErrorCodes.CyclicSubreportReferences:
					return new ReportException(CommonResources.CyclicSubreportReferences, e)
					{
						ErrorCode = ReportProcessingError.CyclicSubreportReferences
					};
				default:
					return new ReportException(e.Message, e)
					{
						ErrorCode = ReportProcessingError.InternalError
					};
			}
		}

		/// <summary>
		/// Fills the resource's placeholder from Data["Argument"] when that key exists; otherwise
		/// it returns the resource unchanged, with its placeholders still in it. For example, with
		/// Argument "Sql", a format "{0} missing" becomes "Sql missing".
		/// </summary>
		private static string FormatDataProcessingError(string s, IDictionary data)
		{
			if (!data.Contains("Argument"))
			{
				return s;
			}
			return string.Format(s, data["Argument"]);
		}

		/// <summary>
		/// This method will be removed and must not be used outside.
		/// </summary>
		public static Exception DataProcessingException(DataProcessingException e)
		{
			// Provider-not-found and provider-not-specified both map to InvalidReport, and an
			// unloaded shared data source maps to InvalidSharedDataSource. Unrecognised codes fall
			// back to InternalError with the original message.
			switch (e.ErrorCode)
			{
				case GrapeCity.ActiveReports.Rendering.DataProcessingException.ErrorCodes.DataProviderNotFound:
					return new ReportException(FormatDataProcessingError(CommonResources.DataProviderNotFound, e.Data), e)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
				case GrapeCity.ActiveReports.Rendering.DataProcessingException.ErrorCodes.DataProviderNotSpecified:
					return new ReportException(FormatDataProcessingError(CommonResources.DataProviderNotSpecified, e.Data), e)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
				case GrapeCity.ActiveReports.Rendering.DataProcessingException.ErrorCodes.SharedDataSourceNotLoaded:
					return new ReportException(FormatDataProcessingError(CommonResources.SharedDataSourceNotLoaded, e.Data), e)
					{
						ErrorCode = ReportProcessingError.InvalidSharedDataSource
					};
				default:
					return new ReportException(e.Message, e)
					{
						ErrorCode = ReportProcessingError.InternalError
					};
			}
		}

		/// <summary>
		/// This method will be removed and must not be used outside.
		/// </summary>
		[Obsolete("This method will be removed and must not be used outside.")]
		public static ReportException JsonDataProviderException(GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException e)
		{
			// Passing an empty data set name leaves any data set placeholder in the message blank.
			// The DataBindingFailed path instead supplies the binding's real data set.
			return new ReportException(ReportProcessingError.DataBindingFailed, GetJsonDataProviderMessage(e, ""), e);
		}

		/// <summary>
		/// Three JSON source failures share one not-found message, and an invalid JSON path reuses
		/// the generic data binding text. Unknown codes keep the provider's own message.
		/// </summary>
		private static string GetJsonDataProviderMessage(GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException e, string dataSet)
		{
			string result;
			switch (e.ErrorCode)
			{
				case GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.CommandTextIsEmpty:
					result = string.Format(CommonResources.JsonDataProviderException_CommandTextIsEmpty, dataSet);
					break;
				case GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.JsonDataSourceIsNotAccessible:
				case GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.JsonDataSourceNotFound:
				case GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.NoDataNoLocateDataSource:
					result = string.Format(CommonResources.JsonDataProviderException_SourceNotFound, dataSet);
					break;
				case GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.InvalidJson:
					result = string.Format(CommonResources.JsonDataProviderException_DataIsInvalid, dataSet);
					break;
				case GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.InvalidJsonPath:
					result = string.Format(CommonResources.DataBindingException, dataSet);
					break;
				case GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.InvalidKeyInConnectionString:
					// {0} receives the data set name and {1} receives the offending
					// connection-string key from Data["Key"].
					result = string.Format(CommonResources.InvalidKeyInConnectionString, dataSet, e.Data["Key"]);
					break;
				default:
					result = e.Message;
					break;
			}
			return result;
		}


		/// <summary>
		/// This method will be removed and must not be used outside.
		/// </summary>
		[Obsolete("This method will be removed and must not be used outside.")]
		public static ReportException ExcelDataProviderException(DataException e)
		{
			// As with the JSON wrapper, the empty data set name leaves that placeholder blank in
			// the chosen message.
			return new ReportException(ReportProcessingError.DataBindingFailed, GetExcelDataProviderMessage(e, ""), e);
		}

		/// <summary>
		/// The Excel provider's code is read as a string from Data["ErrorCode"] rather than from a
		/// typed enum. A missing or non-string entry becomes null through the as cast, and the
		/// provider's own message is returned.
		/// </summary>
		private static string GetExcelDataProviderMessage(DataException ex, string dataSet)
		{
			string result;
			var errorCode = ex.Data["ErrorCode"] as string;
			if (string.IsNullOrEmpty(errorCode))
			{
				result = ex.Message;
				return result;
			}
			// Codes are matched as exact, case-sensitive strings. For example, "SourceNotFound"
			// and "LocateDataSourceReturnsNoData" both produce the data-source-not-found text,
			// while "sourcenotfound" falls to the default and keeps ex.Message.
			switch (errorCode)
			{
				case "BookOpeningFailed":
					result = string.Format(CommonResources.ExcelDataProviderException_BookOpeningFailed, dataSet);
					break;
				case "CommandTextIsEmpty":
					result = string.Format(CommonResources.ExcelDataProviderException_CommandTextIsEmpty, dataSet);
					break;
				case "ConnectionStringIsEmpty":
					result = string.Format(CommonResources.ConnectionStringIsEmpty, dataSet);
					break;
				case "InvalidKeyInConnectionString":
				case "SourceNotFound":
				case "LocateDataSourceReturnsNoData":
					result = string.Format(CommonResources.ExcelDataProviderException_DataSourceNotFound, dataSet);
					break;
				case "InvalidQuery":
					result = string.Format(CommonResources.ExcelDataProviderException_InvalidQuery, dataSet);
					break;
				case "NoDataSource":
					result = string.Format(CommonResources.ExcelDataProviderException_NoDataSource, dataSet);
					break;
				default:
					result = ex.Message;
					break;
			}
			return result;
		}

		/// <summary>
		/// This method will be removed and must not be used outside.
		/// </summary>
		public static ReportException EraConfigurationException(EraConfigurationException e)
		{
			// A value that fails its pattern is reported as an invalid report with the original
			// message. The other listed era problems map to InternalError with resource text.
			switch (e.ErrorCode)
			{
				case GrapeCity.ActiveReports.Rendering.EraConfigurationException.ErrorCodes.ValueNotMatchPattern:
					return new ReportException(e.Message, e)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
				case GrapeCity.ActiveReports.Rendering.EraConfigurationException.ErrorCodes.InvalidStartDateFormat:
					// This message uses fixed resource text and takes no value from Data.
					return new ReportException(CommonResources.InvalidStartDateFormat, e)
					{
						ErrorCode = ReportProcessingError.InternalError
					};
				case GrapeCity.ActiveReports.Rendering.EraConfigurationException.ErrorCodes.EmptyShortcutKey:
					return new ReportException(string.Format(CommonResources.EmptyShortcutKey, e.Data["Era"]), e)
					{
						ErrorCode = ReportProcessingError.InternalError
					};
				case GrapeCity.ActiveReports.Rendering.EraConfigurationException.ErrorCodes.DuplicateStartDates:
					// The two conflicting era identifiers, Data["Era1"] and Data["Era2"], fill the
					// two placeholders of the duplicate-start-date message.
					return new ReportException(string.Format(CommonResources.DuplicateStartDates, e.Data["Era1"], e.Data["Era2"]), e)
					{
						ErrorCode = ReportProcessingError.InternalError
					};
				default:
					return new ReportException(e.Message, e)
					{
						ErrorCode = ReportProcessingError.InternalError
					};
			}
		}

		/// <summary>
		/// This method will be removed and must not be used outside.
		/// </summary>
		public static ReportException LayoutException(LayoutException e)
		{
			// Layout failures default to InvalidReport rather than InternalError. Two cases also
			// fill ErrorData with a single string for the caller.
			switch (e.ErrorCode)
			{
				case GrapeCity.ActiveReports.Rendering.Layout.LayoutException.ErrorCodes.SubreportTooSmall:
					// The subreport name is cast directly to string for ErrorData. A non-string
					// value in Data["Subreport"] therefore raises InvalidCastException while the
					// exception is being built, and null passes through as a null entry.
					return new ReportException(string.Format(CommonResources.SubreportTooSmall, e.Data["Subreport"], e.Data["Report"]), e)
					{
						ErrorCode = ReportProcessingError.InvalidReport,
						ErrorData = new string[]
						{
							(string)e.Data["Subreport"]
						}
					};
				case GrapeCity.ActiveReports.Rendering.Layout.LayoutException.ErrorCodes.InfinitePages:
					// Infinite pagination gets its own processing code rather than InvalidReport.
					return new ReportException(CommonResources.InfinitePages, e)
					{
						ErrorCode = ReportProcessingError.InfinitePages
					};
				case GrapeCity.ActiveReports.Rendering.Layout.LayoutException.ErrorCodes.InvalidColumnSpacing:
					{
						// Convert.ToString turns a column width of any type into text and returns
						// an empty string when the entry is missing. ErrorData therefore holds
						// exactly one element.
						var ex = new ReportException(CommonResources.InvalidColumnSpacingError, e);
						ex.ErrorCode = ReportProcessingError.InvalidReport;
						ex.ErrorData = new string[]
						{
							System.Convert.ToString(e.Data["ColumnWidth"])
						};
						return ex;
					}
				default:
					return new ReportException(e.Message, e)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
			}
		}

		/// <summary>
		/// This method will be removed and must not be used outside.
		/// </summary>
		public static ReportException ReportParameterException(ReportParameterException e)
		{
			// Each known parameter code maps one-to-one onto a ReportProcessingError of the same
			// name and a fixed message. Other codes become InvalidReport with the original
			// message.
			switch (e.ErrorCode)
			{
				case GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.BlankValueAssignedToNonBlankParameter:
					return new ReportException(CommonResources.BlankValueAssignedToNonBlankParameter, e)
					{
						ErrorCode = ReportProcessingError.BlankValueAssignedToNonBlankParameter
					};
				case GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.CyclicParameter:
					return new ReportException(CommonResources.CyclicParameter, e)
					{
						ErrorCode = ReportProcessingError.CyclicParameter
					};
				case GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.InvalidDataTypeForParameter:
					return new ReportException(CommonResources.InvalidDataTypeForParameter, e)
					{
						ErrorCode = ReportProcessingError.InvalidDataTypeForParameter
					};
				case GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.NullValueAssignedToNonNullableParameter:
					return new ReportException(CommonResources.NullValueAssignedToNonNullableParameter, e)
					{
						ErrorCode = ReportProcessingError.NullValueAssignedToNonNullableParameter
					};
				case GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.ParameterNotValidated:
					return new ReportException(CommonResources.ParameterNotValidated, e)
					{
						ErrorCode = ReportProcessingError.ParameterNotValidated
					};
				case GrapeCity.ActiveReports.Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.ParameterValueIsNotValid:
					return new ReportException(CommonResources.ParameterValueIsNotValid, e)
					{
						ErrorCode = ReportProcessingError.ParameterValueIsNotValid
					};
				default:
					return new ReportException(e.Message, e)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
			}
		}

		/// <summary>
		/// This method will be removed and must not be used outside.
		/// </summary>
		public static ReportException ValidationReportException(ValidationReportException e)
		{
			// Known validation codes produce a message formatted from the Data entries named in
			// each case. Only the default branch and the two data-binding cases set an error code
			// explicitly; the rest keep whatever the two-argument constructor assigns.
			switch (e.ErrorCode)
			{
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.BadReportItemName:
					return new ReportException(string.Format(CommonResources.BadReportItemName, e.Data["Name"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.CircularReferenceFromAnother:
					return new ReportException(string.Format(CommonResources.CircularReferenceFromAnother, e.Data["circularChain"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.CircularReferenceToItself:
					return new ReportException(string.Format(CommonResources.CircularReferenceToItself, e.Data["Name"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.DataRegionMissingDataSetName:
					return new ReportException(string.Format(CommonResources.DataRegionMissingDataSetName, e.Data["DataRegionName"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidActionControlInPageHeaderFooter:
					return new ReportException(string.Format(CommonResources.InvalidActionControlInPageHeaderFooter, e.Data["Name"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidCustomDataDataGrouping:
					return new ReportException(CommonResources.InvalidCustomDataDataGrouping, e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidDataRegionDataSetName:
					// When Data["DataRegionType"] is the same object as the FixedPage type name
					// string, the fixed-page message is used and names only the data set.
					// Otherwise the message names both the data region and the data set.
					var dataRegionType = e.Data["DataRegionType"];
					if (dataRegionType == (object)typeof(PageReportModel.FixedPage).Name)
					{
						return new ReportException(
							string.Format(CommonResources.InvalidFixedPageDataSetName, e.Data["DataSetName"]),
							e);
					}
					return new ReportException(
						string.Format(CommonResources.InvalidDataRegionDataSetName, e.Data["DataRegionName"], e.Data["DataSetName"]),
						e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidDataRegionName:
					return new ReportException(string.Format(CommonResources.InvalidDataRegionName, e.Data["DataRegionName"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidToggleControlInPageHeaderFooter:
					return new ReportException(string.Format(CommonResources.InvalidToggleControlInPageHeaderFooter, e.Data["Name"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidToggleItemReference:
					return new ReportException(string.Format(CommonResources.InvalidToggleItemReference, e.Data["Name"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidUserSortSortExpressionNoScope:
					return new ReportException(CommonResources.InvalidUserSortSortExpressionNoScope, e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidUsingPageNumberReference:
					// Assigning the string array to an object[] variable makes string.Format use
					// it as its params argument list. An array {"A", "B"} therefore fills {0} and
					// {1} instead of being passed as one argument.
					object[] arg = (string[])e.Data["resourceArgs"];
					return new ReportException(string.Format(CommonResources.InvalidUsingPageNumberReference, arg), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidUsingReportItemReference:
					return new ReportException(string.Format(CommonResources.InvalidUsingReportItemReference, e.Data["Name"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.MissingRequiredElement:
					// The owner element fills {0} and the missing child element fills {1}.
					return new ReportException(string.Format(CommonResources.MissingRequiredElement, e.Data["owner"], e.Data["missingElement"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.MissingRequiredConnectionString:
					// This overload takes the code, the general data-binding-failed text and a
					// detail message naming the data source. A missing connection string is
					// therefore reported as a binding failure, not as an invalid report.
					return new ReportException(
						ReportProcessingError.DataBindingFailed,
						CommonResources.ReportException_DataBindingFailed,
						string.Format(CommonResources.MissingRequiredConnectionString, e.Data["DataSourceName"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.OverflowHeightTooSmall:
					return new ReportException(string.Format(CommonResources.OverflowHeightTooSmall, e.Data["OverflowName"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.OverflowWidthTooSmall:
					return new ReportException(string.Format(CommonResources.OverflowWidthTooSmall, e.Data["OverflowName"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.ReportItemExpressionReferenceMustBeInScope:
					// Both the referencing component and the referenced report item are named,
					// taken from Data["componentName"] and Data["referencedReportItem"].
					return new ReportException(
						string.Format(CommonResources.ReportItemExpressionReferenceMustBeInScope, e.Data["componentName"], e.Data["referencedReportItem"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.ReportItemExpressionReferenceShouldNotContainOtherReferences:
					return new ReportException(
						string.Format(CommonResources.ReportItemExpressionReferenceShouldNotContainOtherReferences, e.Data["componentName"], e.Data["referencedReportItem"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidGroupingName:
					return new ReportException(string.Format(CommonResources.InvalidGroupingName, e.Data["groupName"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidGroupingParent:
					return new ReportException(string.Format(CommonResources.InvalidGroupingParent, e.Data["groupName"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.DataRegionWithNoGrouping:
					return new ReportException(string.Format(CommonResources.DataRegionWithNoGrouping, e.Data["region"]), e);
				case GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.ErrorCodes.InvalidFieldElement:
					// As in the connection string case, an invalid field is reported as
					// DataBindingFailed. The detail names the field from Data["Field"] and its
					// data set from Data["DataSet"].
					return new ReportException(
						ReportProcessingError.DataBindingFailed,
						CommonResources.ReportException_DataBindingFailed,
						string.Format(CommonResources.InvalidFieldElement, e.Data["Field"], e.Data["DataSet"]), e);
				default:
					return new ReportException(e.Message, e)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
			}
		}

		/// <summary>
		/// This method will be removed and must not be used outside.
		/// </summary>
		public static ReportException DataSetProviderException(GrapeCity.BI.Data.DataProviders.DataSet.DataSetProviderException e)
		{
			// The empty data set name leaves the placeholder blank; on the binding path,
			// GetDetailsMessage supplies the real name.
			return new ReportException(ReportProcessingError.DataBindingFailed, GetDataSetProviderMessage(e, ""), e);
		}

		/// <summary>
		/// A missing main table has its own message, while no data and no located data source share
		/// one. Other codes keep the provider's message.
		/// </summary>
		private static string GetDataSetProviderMessage(GrapeCity.BI.Data.DataProviders.DataSet.DataSetProviderException e, string dataSet)
		{
			string result;
			switch (e.ErrorCode)
			{
				case GrapeCity.BI.Data.DataProviders.DataSet.DataSetProviderException.ErrorCodes.DataSetProviderNotSpecifiedMainTable:
					result = string.Format(GrapeCity.ActiveReports.ReportsCore.AssemblyResources.CommonResources.DataSetProviderException_NotSpecifiedMainTable, dataSet);
					break;
				case GrapeCity.BI.Data.DataProviders.DataSet.DataSetProviderException.ErrorCodes.DataSetProviderNoData:
				case GrapeCity.BI.Data.DataProviders.DataSet.DataSetProviderException.ErrorCodes.NoDataNoLocateDataSource:
					result = string.Format(GrapeCity.ActiveReports.ReportsCore.AssemblyResources.CommonResources.DataSetProviderException_NoData, dataSet);
					break;
				default:
					result = e.Message;
					break;
			}
			return result;
		}

		/// <summary>
		/// This method will be removed and must not be used outside.
		/// </summary>
		[Obsolete("This method will be removed and must not be used outside.")]
		public static ReportException ObjectProviderException(GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectProviderException e)
		{
			return new ReportException(ReportProcessingError.DataBindingFailed, GetObjectProviderMessage(e, ""), e);
		}

		/// <summary>
		/// An object that does not support IEnumerable is reported with the same no-data text as an
		/// empty result or a missing located source.
		/// </summary>
		private static string GetObjectProviderMessage(GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectProviderException e, string dataSet)
		{
			string result;
			switch (e.ErrorCode)
			{
				case GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectProviderException.ErrorCodes.ObjectProviderDoesNotSupportIEnumerable:
				case GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectProviderException.ErrorCodes.ObjectProviderNoData:
				case GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectProviderException.ErrorCodes.ObjectProviderNoDataNoLocateDataSource:
					result = string.Format(CommonResources.ObjectProviderException_NoData, dataSet);
					break;
				case GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectProviderException.ErrorCodes.ObjectProviderCommandTextInvalid:
					result = string.Format(CommonResources.ObjectProvider_CommandTextInvalid, dataSet);
					break;
				default:
					result = e.Message;
					break;
			}
			return result;
		}

		/// <summary>
		/// This method will be removed and must not be used outside.
		/// </summary>
		[Obsolete("This method will be removed and must not be used outside.")]
		public static Exception DataProviderException(DataException dataException)
		{
			// Dispatches on the runtime type. XML errors are wrapped inline as DataBindingFailed,
			// JSON errors go through JsonDataProviderException, and anything else is told apart by
			// its type name alone.
			switch (dataException)
			{
				case GrapeCity.BI.Data.DataProviders.Xml.XmlDataProviderException _:
					{
						// The explicit cast is needed because the discard pattern binds no
						// variable. It cannot fail here because the type test has already matched.
						var e2 = (GrapeCity.BI.Data.DataProviders.Xml.XmlDataProviderException)dataException;
						return new ReportException(ReportProcessingError.DataBindingFailed, GetXmlDataProviderMessage(e2, ""), e2);
					}
				case GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException _:
					return JsonDataProviderException((GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException)dataException);
				default:
					// The Excel exception is recognised only by its simple class name. Any other
					// unmatched DataException becomes an InvalidData ReportException that keeps
					// its own message.
					return dataException.GetType().Name == "ExcelDataProviderException"
						? ExcelDataProviderException(dataException)
						: InvalidDataException(dataException);
			}
		}

		/// <summary>
		/// This method will be removed and must not be used outside.
		/// </summary>
		public static ReportException ReportStoreException(ReportStoreException e)
		{
			// This exception exposes its code as Code with an Errors enum. Every library lookup
			// failure maps to InvalidLibrary, and other codes map to InternalError.
			switch (e.Code)
			{
				case GrapeCity.ActiveReports.Rendering.ReportStoreException.Errors.LibraryNotFound:
					return new ReportException(string.Format(CommonResources.LibraryNotFound, e.Data["Library"]), e)
					{
						ErrorCode = ReportProcessingError.InvalidLibrary
					};
				case GrapeCity.ActiveReports.Rendering.ReportStoreException.Errors.LibraryReferenceNotFound:
					return new ReportException(string.Format(CommonResources.LibraryReferenceNotFound, e.Data["Library"]), e)
					{
						ErrorCode = ReportProcessingError.InvalidLibrary
					};
				case GrapeCity.ActiveReports.Rendering.ReportStoreException.Errors.LibraryReportItemNotFound:
					// {0} is the report item that was not found and {1} is the report part that
					// was searched.
					return new ReportException(string.Format(CommonResources.LibraryReportItemNotFound, e.Data["ReportItem"], e.Data["ReportPart"]), e)
					{
						ErrorCode = ReportProcessingError.InvalidLibrary
					};
				case GrapeCity.ActiveReports.Rendering.ReportStoreException.Errors.LibraryReportPartNotFound:
					return new ReportException(string.Format(CommonResources.LibraryReportPartNotFound, e.Data["ReportPart"]), e)
					{
						ErrorCode = ReportProcessingError.InvalidLibrary
					};
				default:
					return new ReportException(e.Message, e)
					{
						ErrorCode = ReportProcessingError.InternalError
					};
			}
		}

		/// <summary>
		/// Keeps the wrapped exception's message unchanged and tags the result InvalidData.
		/// DataProviderException uses it for data exceptions that match none of the provider types.
		/// </summary>
		internal static Exception InvalidDataException(Exception exception)
		{
			return new ReportException(exception.Message, exception)
			{
				ErrorCode = ReportProcessingError.InvalidData
			};
		}

		private static string GetXmlDataProviderMessage(GrapeCity.BI.Data.DataProviders.Xml.XmlDataProviderException e, string dataSet)
		{
			string result;
			// Resource-not-found and inaccessible sources share one message. The connection-string
			// key case formats the data set and Data["Key"] in the same way as the JSON variant.
			switch (e.ErrorCode)
			{
				case GrapeCity.BI.Data.DataProviders.Xml.XmlDataProviderException.ErrorCodes.ResourceNotFound:
				case GrapeCity.BI.Data.DataProviders.Xml.XmlDataProviderException.ErrorCodes.DataSourceIsNotAccessible:
					result = string.Format(CommonResources.XmlDataProviderException_DataSourceIsNotAccessible, dataSet);
					break;
				case GrapeCity.BI.Data.DataProviders.Xml.XmlDataProviderException.ErrorCodes.InvalidKeyInConnectionString:
					result = string.Format(CommonResources.InvalidKeyInConnectionString, dataSet, e.Data["Key"]);
					break;
				case GrapeCity.BI.Data.DataProviders.Xml.XmlDataProviderException.ErrorCodes.CommandTextIsEmpty:
					result = string.Format(CommonResources.XmlDataProviderException_CommandTextIsEmpty, dataSet);
					break;
				case GrapeCity.BI.Data.DataProviders.Xml.XmlDataProviderException.ErrorCodes.InvalidXmlDataInConnectionString:
					result = string.Format(CommonResources.XmlDataProviderException_XmlDataIsInvalid, dataSet);
					break;
				default:
					result = e.Message;
					break;
			}
			return result;
		}

		/// <summary>
		/// This method will be removed and must not be used outside.
		/// </summary>
		internal static Exception DataBindingFailed(DataBindingException e)
		{
			// The result carries DataBindingFailed, the general binding text, and a detail message
			// built from the binding exception's inner exception.
			return new ReportException(ReportProcessingError.DataBindingFailed, CommonResources.ReportException_DataBindingFailed, GetDetailsMessage(e), e);
		}

		private static string GetDetailsMessage(DataBindingException e)
		{
			string result;
			// Chooses the provider message builder by the inner exception's runtime type and
			// passes the binding's data set name. A null or unrecognised inner exception matches
			// no type pattern and falls to GetErrorMessage, which uses the binding's own error
			// code.
			switch (e.InnerException)
			{
				case GrapeCity.BI.Data.DataProviders.Xml.XmlDataProviderException _:
					result = GetXmlDataProviderMessage((GrapeCity.BI.Data.DataProviders.Xml.XmlDataProviderException)e.InnerException, e.DataSet);
					break;
				case GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException _:
					result = GetJsonDataProviderMessage((GrapeCity.BI.Data.DataProviders.Json.JsonDataProviderException)e.InnerException, e.DataSet);
					break;
				case GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectProviderException _:
					result = GetObjectProviderMessage((GrapeCity.BI.Data.DataProviders.ObjectDataSource.ObjectProviderException)e.InnerException, e.DataSet);
					break;
				case GrapeCity.BI.Data.DataProviders.DataSet.DataSetProviderException _:
					result = GetDataSetProviderMessage((GrapeCity.BI.Data.DataProviders.DataSet.DataSetProviderException)e.InnerException, e.DataSet);
					break;
				// The when guard limits this case to a DataException whose class name is
				// ExcelDataProviderException, the same name test that DataProviderException uses.
				case DataException _ when e.InnerException.GetType().Name == "ExcelDataProviderException":
					result = GetExcelDataProviderMessage((DataException)e.InnerException, e.DataSet);
					break;
				default:
					result = GetErrorMessage(e);
					break;
			}
			return result;
		}

		/// <summary>
		/// DataReadingFailed and unknown codes share the generic binding message. Only
		/// FieldDataReadingFailed adds a second argument: {0} is the data set and {1} is the field.
		/// </summary>
		private static string GetErrorMessage(DataBindingException e)
		{
			string result;
			switch (e.ErrorCode)
			{
				case DataBindingException.ErrorCodes.DataReadingFailed:
					result = string.Format(CommonResources.DataBindingException, e.DataSet);
					break;
				case DataBindingException.ErrorCodes.OpenConnectionFailed:
					result = string.Format(CommonResources.DataBindingException_OpenConnectionFailed, e.DataSet);
					break;
				case DataBindingException.ErrorCodes.FieldDataReadingFailed:
					result = string.Format(CommonResources.DataBindingException_FieldDataReadingFailed, e.DataSet, e.Field);
					break;
				default:
					result = string.Format(CommonResources.DataBindingException, e.DataSet);
					break;
			}
			return result;
		}
	}
}
