/*
 * Converts exceptions raised by data building, data processing, data providers, layout, report
 * parameters, RDL validation, the report store and era configuration into ReportException objects.
 * Each result carries a ReportProcessingError category and a message taken from CommonResources.
 * Each entry point takes one source exception and switches on its error code or runtime type. It
 * then picks a resource string, fills it with values read from the source's Data dictionary and
 * usually attaches the source as the inner exception. The provider message helpers are shared
 * between two callers: the direct provider entry points pass an empty data set name, while
 * DataBindingFailed passes the data set named by the DataBindingException. Unrecognized codes fall
 * back to the source's own message, and the class keeps no state.
 */
using System;
using System.Collections;
using Errors = GrapeCity.ActiveReports.Rendering.ReportStoreException.Errors;
using GrapeCity.ActiveReports.Rendering.Layout;
using GrapeCity.ActiveReports.Rendering;
namespace GrapeCity.ActiveReports.ReportsCore
{
    /// <summary>
    /// An exception revealing the wrong model structure.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public static class PageDocumentException
    {
        /// <summary>
        /// Returns the generic exception for all non-common errors.
        /// </summary>
        /// <param name="eUnexpected">Original exception.</param>
        /// <returns>Exception.</returns>
		public static ReportException UnexpectedError(Exception eUnexpected)
		{
			// The original message is inserted into the UnexpectedErrorOccurredFormat resource and
			// the original exception is kept as the inner exception. Callers therefore see a
			// generic InternalError while the underlying stack trace stays reachable through
			// InnerException.
			return new ReportException(
				string.Format(AssemblyResources.CommonResources.UnexpectedErrorOccurredFormat, eUnexpected.Message),
				eUnexpected
			)
			{
				ErrorCode = ReportProcessingError.InternalError
			};
        }

		#region DataBuilderException

        /// <summary>
        /// Returns exceptions based on DataBuilderException.
        /// </summary>
        /// <param name="e">DataBuilderException.</param>
        /// <returns>Exception.</returns>
		public static Exception DataBuilderException(DataBuilderException e)
		{
			// Each recognized builder code selects its own resource text and category. Any code
			// not listed keeps the builder's own message and is classified as InternalError.
			switch (e.ErrorCode)
			{
				case Rendering.DataBuilderException.ErrorCodes.NoDataSets:
					 return new ReportException(AssemblyResources.CommonResources.NoDataSetsError, e)
						{
							ErrorCode = ReportProcessingError.NoDataSets
						};

				case Rendering.DataBuilderException.ErrorCodes.SubreportNotFound:
					// Unlike the other cases, the builder exception is not passed to the
					// constructor here, so the result has no inner exception and the fixed
					// resource text names no subreport.
					return new ReportException(AssemblyResources.CommonResources.SubreportNotFoundError)
						{
							ErrorCode = ReportProcessingError.SubreportNotFound
						};

				case Rendering.DataBuilderException.ErrorCodes.DataSetNotFound:
					// The data set name comes from the "DataSetName" entry of e.Data. If the
					// builder stored nothing under that key, the lookup yields null and
					// string.Format renders nothing for that placeholder.
					return new ReportException(string.Format(AssemblyResources.CommonResources.DataSetNotFoundFormatError, e.Data["DataSetName"]), e)
						{
							ErrorCode = ReportProcessingError.DataSetNotFound
						};

				case Rendering.DataBuilderException.ErrorCodes.DataSetNotSpecified:
					return new ReportException(AssemblyResources.CommonResources.DataSetNotSpecifiedError, e)
						{
							ErrorCode = ReportProcessingError.DataSetNotSpecified
						};

				case Rendering.DataBuilderException.ErrorCodes.SubreportNotSpecified:
					// This case reuses the SubreportNotFound category from the case above, so code
					// that checks only ErrorCode cannot tell a missing subreport from an
					// unspecified one; only the message, which includes the "Subreport" entry,
					// differs.
					return new ReportException(string.Format(AssemblyResources.CommonResources.SubreportNotSpecifiedError, e.Data["Subreport"]), e)
						{
							ErrorCode = ReportProcessingError.SubreportNotFound
						};

				case Rendering.DataBuilderException.ErrorCodes.CyclicSubreportReferences:
				    // A cycle of subreports referring to each other gets its own category and
				    // fixed text; no subreport names are read from the data.
				    return new ReportException(AssemblyResources.CommonResources.CyclicSubreportReferences, e)
						{
							ErrorCode = ReportProcessingError.CyclicSubreportReferences
						};

				default:
					// Unknown builder codes pass the builder's message through unchanged.
					return new ReportException(
						e.Message,
						e
					)
					{
						ErrorCode = ReportProcessingError.InternalError
					};
			}
		}

		#endregion

		#region DataProcessingException

        /// <summary>
        /// Returns exceptions based on DataProcessingException.
        /// </summary>
        /// <param name="e">DataProcessingException</param>
        /// <returns>Exception.</returns>
		public static Exception DataProcessingException(DataProcessingException e)
		{
            // For every data processing case, the detail text is built by
            // FormatDataProcessingError, which substitutes the optional "Argument" entry of the
            // exception data into the resource string.
            switch (e.ErrorCode)
            {
                case Rendering.DataProcessingException.ErrorCodes.DataProviderNotFound:
                    // This constructor takes a category, a caption (the shared data-binding-failed
                    // resource) and a detail message. The object initializer assigns ErrorCode
                    // after the constructor has run, so the returned exception reports
                    // InvalidReport rather than the DataBindingFailed passed as the first
                    // argument.
                    return new ReportException(
                        ReportProcessingError.DataBindingFailed,
                        AssemblyResources.CommonResources.ReportException_DataBindingFailed,
                        FormatDataProcessingError(AssemblyResources.CommonResources.DataProviderNotFound, e.Data),
                        e)
                        {
                            ErrorCode = ReportProcessingError.InvalidReport
                        };

                case Rendering.DataProcessingException.ErrorCodes.DataProviderNotSpecified:
                    // A provider name missing from the report uses the two-argument form, with no
                    // data-binding caption, and is classified as InvalidReport like the case
                    // above.
                    return new ReportException(
                        FormatDataProcessingError(AssemblyResources.CommonResources.DataProviderNotSpecified, e.Data),
                        e)
                        {
                            ErrorCode = ReportProcessingError.InvalidReport
                        };

                case Rendering.DataProcessingException.ErrorCodes.SharedDataSourceNotLoaded:
                    // A shared data source that could not be loaded is classified as
                    // InvalidSharedDataSource, separate from the InvalidReport used by the two
                    // provider cases.
                    return new ReportException(
                        FormatDataProcessingError(AssemblyResources.CommonResources.SharedDataSourceNotLoaded, e.Data),
                        e)
                        {
                            ErrorCode = ReportProcessingError.InvalidSharedDataSource
                        };

                case Rendering.DataProcessingException.ErrorCodes.InvalidConnectionStringExpression:
                    // This has the same four-argument shape as DataProviderNotFound, but here the
                    // initializer sets the same DataBindingFailed category that the constructor
                    // received.
                    return new ReportException(
                        ReportProcessingError.DataBindingFailed,
                        AssemblyResources.CommonResources.ReportException_DataBindingFailed,
                        FormatDataProcessingError(AssemblyResources.CommonResources.PageDocumentException_InvalidConnectionStringExpression, e.Data),
                        e)
                        {
                            ErrorCode = ReportProcessingError.DataBindingFailed
                        };

                default:
                    // Any other processing code keeps the original message and becomes
                    // InternalError.
                    return new ReportException(e.Message, e)
                        {
                            ErrorCode = ReportProcessingError.InternalError
                        };
            }
        }

        /// <summary>
        /// The message is returned unformatted unless the data contains an "Argument" key, in which
        /// case string.Format substitutes it. For example, if the data holds Argument = "X" and the
        /// message is "A {0}", the result is "A X". Without the key, any placeholder in the
        /// resource text stays literal. A key that is present but holds null is still formatted and
        /// renders nothing.
        /// </summary>
        private static string FormatDataProcessingError(string message, IDictionary data)
        {
            if (!data.Contains("Argument"))
            {
                return message;
            }

            return string.Format(message, data["Argument"]);
        }

        #endregion

        #region JsonDataProviderException

        /// <summary>
        /// Returns exception based on JsonDataProviderException.
        /// </summary>
        /// <param name="e">JsonDataProviderException.</param>
        /// <returns>Report exception.</returns>
        [Obsolete("This method will be removed and must not be used outside.")]
		public static ReportException JsonDataProviderException(BI.Data.DataProviders.Json.JsonDataProviderException e)
		{
			// No data set context is available here, so an empty name is passed; GetDetailsMessage
			// calls the same helper with the real data set name. The three-argument constructor
			// supplies the DataBindingFailed category.
			return new ReportException(
                ReportProcessingError.DataBindingFailed,
                GetJsonDataProviderMessage(e, ""),
				e
			);
		}

		/// <summary>
		/// JSON provider codes map to resource messages, each formatted with the data set name. The
		/// three source-location codes (not found, not accessible, locate returned no data) share
		/// one message. Unknown codes return the provider's own message unchanged.
		/// </summary>
		private static string GetJsonDataProviderMessage(BI.Data.DataProviders.Json.JsonDataProviderException e, string dataSet)
		{
            string msg;
            switch (e.ErrorCode)
            {
                case BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.CommandTextIsEmpty:
                    msg = string.Format(AssemblyResources.CommonResources.JsonDataProviderException_CommandTextIsEmpty, dataSet);
                    break;

                case BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.SourceNotFound:
                case BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.SourceIsNotAccessible:
                case BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.LocateDataSourceReturnsNoData:
                    msg = string.Format(AssemblyResources.CommonResources.JsonDataProviderException_SourceNotFound, dataSet);
                    break;

                case BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.DataIsInvalid:
                    msg = string.Format(AssemblyResources.CommonResources.JsonDataProviderException_DataIsInvalid, dataSet);
                    break;

                case BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.BindingFailed:
                    // A JSON binding failure reuses the generic DataBindingException resource that
                    // GetErrorMessage also uses for an unspecific binding error.
                    msg = string.Format(AssemblyResources.CommonResources.DataBindingException, dataSet);
                    break;

                case BI.Data.DataProviders.Json.JsonDataProviderException.ErrorCodes.InvalidKeyInConnectionString:
                    // An invalid connection-string key is formatted with both the data set name
                    // and the offending key from e.Data["Key"]. The XML helper uses the same
                    // resource with the same argument order.
                    msg = string.Format(AssemblyResources.CommonResources.InvalidKeyInConnectionString, dataSet, e.Data["Key"]);
                    break;

                default:
                    msg = e.Message;
                    break;

            }
            return msg;
		}

		#endregion

		#region ExcelDataProviderException

        /// <summary>
        /// Returns exception based on ExcelDataProviderException.
        /// </summary>
        /// <param name="e">ExcelDataProviderException.</param>
        /// <returns>Report exception.</returns>
        [Obsolete("This method will be removed and must not be used outside.")]
        public static ReportException ExcelDataProviderException(System.Data.DataException e)
		{
			// The parameter is the base System.Data.DataException type. The specific Excel error
			// is identified later, by GetExcelDataProviderMessage, from a string in the data
			// dictionary rather than from a typed code.
			return new ReportException(
                ReportProcessingError.DataBindingFailed,
                GetExcelDataProviderMessage(e, ""),
				e
			);
		}

        private static string GetExcelDataProviderMessage(System.Data.DataException e, string dataSet)
        {
            string msg;
            // The "ErrorCode" entry must be a string. If it is missing or holds another type, the
            // pattern fails and the else branch returns the raw message. For example, an entry
            // "NoDataSource" selects the NoDataSource resource formatted with the data set name.
            if (e.Data["ErrorCode"] as string is { } errorCode)
                switch (errorCode)
                {
                    case "InvalidQuery":
                        msg = string.Format(AssemblyResources.CommonResources.ExcelDataProviderException_InvalidQuery, dataSet);
                        break;
                    case "NoDataSource":
                        msg = string.Format(AssemblyResources.CommonResources.ExcelDataProviderException_NoDataSource, dataSet);
                        break;
                    case "SourceNotFound":
                    case "LocateDataSourceReturnsNoData":
                    // Three codes, including an invalid connection-string key, share the
                    // data-source-not-found message. Unlike the JSON and XML helpers, the
                    // offending key is not included in the text.
                    case "InvalidKeyInConnectionString":
                        msg = string.Format(AssemblyResources.CommonResources.ExcelDataProviderException_DataSourceNotFound, dataSet);
                        break;
                    case "CommandTextIsEmpty":
                        msg = string.Format(AssemblyResources.CommonResources.ExcelDataProviderException_CommandTextIsEmpty, dataSet);
                        break;
                    case "ConnectionStringIsEmpty":
                        msg = string.Format(AssemblyResources.CommonResources.ConnectionStringIsEmpty, dataSet);
                        break;
                    case "BookOpeningFailed":
                        msg = string.Format(AssemblyResources.CommonResources.ExcelDataProviderException_BookOpeningFailed, dataSet);
                        break;
                    default:
                        // Any string code not listed here also falls back to the exception's own
                        // message.
                        msg = e.Message;
                        break;
                }
            else
                msg = e.Message;
            return msg;
        }
        #endregion

        #region EraConfigurationException

        /// <summary>
        /// Returns exception based on EraConfigurationException.
        /// </summary>
        /// <param name="e">EraConfigurationException.</param>
        /// <returns>Report exception.</returns>
        public static ReportException EraConfigurationException(EraConfigurationException e)
        {
            switch (e.ErrorCode)
            {
                case Rendering.EraConfigurationException.ErrorCodes.ValueNotMatchPattern:
                    // The message for a value that does not match its pattern is the original
                    // exception message, and the category is InvalidReport, while the
                    // other era errors are internal errors.
                    return new ReportException(e.Message, e)
                    {
                        ErrorCode = ReportProcessingError.InvalidReport
                    };

                case Rendering.EraConfigurationException.ErrorCodes.InvalidStartDateFormat:
                    return new ReportException(AssemblyResources.CommonResources.InvalidStartDateFormat, e)
                    {
                        ErrorCode = ReportProcessingError.InternalError
                    };

                case Rendering.EraConfigurationException.ErrorCodes.EmptyShortcutKey:
                    // The era whose shortcut key is empty is read from the "Era" data entry.
                    return new ReportException(string.Format(AssemblyResources.CommonResources.EmptyShortcutKey, e.Data["Era"]), e)
                    {
                        ErrorCode = ReportProcessingError.InternalError
                    };

                case Rendering.EraConfigurationException.ErrorCodes.DuplicateStartDates:
                    // Both conflicting eras are inserted, "Era1" first and "Era2" second, matching
                    // the placeholder order of the resource.
                    return new ReportException(string.Format(AssemblyResources.CommonResources.DuplicateStartDates, e.Data["Era1"], e.Data["Era2"]), e)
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

        #endregion

		#region LayoutException

        /// <summary>
        /// Returns exceptions based on LayoutException
        /// </summary>
        /// <param name="e">LayoutException.</param>
        /// <returns>Report exception.</returns>
		internal static ReportException LayoutException(LayoutException e)
		{
            // Layout failures mostly become InvalidReport; only InfinitePages gets its own
            // category. Two cases also fill ErrorData with a single string, which exposes the
            // offending value separately from the message text.
            switch (e.ErrorCode)
			{
				case Rendering.Layout.LayoutException.ErrorCodes.SubreportTooSmall:
					// The message names both the subreport and the report containing it, taken
					// from the "Subreport" and "Report" data entries.
					var subreportException = new ReportException(
						string.Format(AssemblyResources.CommonResources.SubreportTooSmall, e.Data["Subreport"], e.Data["Report"]),
						e
					);
					subreportException.ErrorCode = ReportProcessingError.InvalidReport;
					// The direct string cast throws InvalidCastException if the "Subreport" entry
					// holds a non-string value. A missing entry produces a one-element array
					// containing null.
					subreportException.ErrorData = new []{ (string)e.Data["Subreport"] };
					return subreportException;
				case Rendering.Layout.LayoutException.ErrorCodes.InfinitePages:
					// Layout that would never finish paginating is reported with fixed text and
					// the dedicated InfinitePages category.
					return new ReportException(AssemblyResources.CommonResources.InfinitePages, e)
					{
						ErrorCode = ReportProcessingError.InfinitePages
					};
				case Rendering.Layout.LayoutException.ErrorCodes.InvalidColumnSpacing:
					var reportException = new ReportException(AssemblyResources.CommonResources.InvalidColumnSpacingError, e);
					reportException.ErrorCode = ReportProcessingError.InvalidReport;
					// Convert.ToString accepts any boxed value, such as a numeric column width,
					// and formats it with the current culture, so 1.5 may appear as "1,5" under
					// some cultures.
					reportException.ErrorData = new []{ Convert.ToString(e.Data["ColumnWidth"]) };
					return reportException;
				default:
					// Unknown layout codes are classified as InvalidReport, whereas unknown data
					// builder codes become InternalError.
					return new ReportException(e.Message, e)
					{
						ErrorCode = ReportProcessingError.InvalidReport
					};
			}
		}

		#endregion

        #region ReportParameterException

        /// <summary>
        /// Returns exceptions based on ReportParameterException
        /// </summary>
        /// <param name="e">ReportParameterException.</param>
        /// <returns>Report exception.</returns>
        internal static ReportException ReportParameterException(Core.Rendering.ReportParameters.ReportParameterException e)
        {
            // Each parameter code maps onto the ReportProcessingError member of the same name,
            // except that InvalidDataType becomes InvalidDataTypeForParameter. The messages are
            // fixed resource texts that contain no parameter names or values.
            switch (e.ErrorCode)
            {
                case Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.BlankValueAssignedToNonBlankParameter:
                    return new ReportException(AssemblyResources.CommonResources.BlankValueAssignedToNonBlankParameter, e)
                    {
                        ErrorCode = ReportProcessingError.BlankValueAssignedToNonBlankParameter
                    };

                case Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.CyclicParameter:
                    return new ReportException(AssemblyResources.CommonResources.CyclicParameter, e)
                    {
                        ErrorCode = ReportProcessingError.CyclicParameter
                    };

                case Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.InvalidDataType:
                    return new ReportException(AssemblyResources.CommonResources.InvalidDataTypeForParameter, e)
                    {
                        ErrorCode = ReportProcessingError.InvalidDataTypeForParameter
                    };

                case Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.NullValueAssignedToNonNullableParameter:
                    return new ReportException(AssemblyResources.CommonResources.NullValueAssignedToNonNullableParameter, e)
                    {
                        ErrorCode = ReportProcessingError.NullValueAssignedToNonNullableParameter
                    };

                case Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.ParameterNotValidated:
                    return new ReportException(AssemblyResources.CommonResources.ParameterNotValidated, e)
                    {
                        ErrorCode = ReportProcessingError.ParameterNotValidated
                    };

                case Core.Rendering.ReportParameters.ReportParameterException.ErrorCodes.ParameterValueIsNotValid:
                    return new ReportException(AssemblyResources.CommonResources.ParameterValueIsNotValid, e)
                    {
                        ErrorCode = ReportProcessingError.ParameterValueIsNotValid
                    };

                default:
                    // Parameter codes not listed here keep their original message and are
                    // classified as InvalidReport.
                    return new ReportException(e.Message, e)
                    {
                        ErrorCode = ReportProcessingError.InvalidReport
                    };
            }
            
        }
        #endregion

        #region ValidationReportException

        /// <summary>
        /// Processes GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException exception.
        /// </summary>
        /// <param name="e">GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException.</param>
        /// <returns>ReportException.</returns>
        public static ReportException ValidationReportException(GrapeCity.ActiveReports.Rdl.Validation.ValidationReportException e)
		{
			// Validation errors are turned into messages filled from named e.Data entries. The key
			// names differ between cases ("Name", "DataRegionName", "groupName", "componentName"
			// and others) and must match what the validator stored. Apart from the two
			// data-binding cases and the default, these results set no ErrorCode, leaving whatever
			// the message-and-inner constructor assigns.
			switch (e.ErrorCode)
			{
                case Rdl.Validation.ValidationReportException.ErrorCodes.BadReportItemName:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.BadReportItemName, e.Data["Name"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.CircularReferenceFromAnother:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.CircularReferenceFromAnother, e.Data["circularChain"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.CircularReferenceToItself:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.CircularReferenceToItself, e.Data["Name"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.DataRegionMissingDataSetName:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.DataRegionMissingDataSetName, e.Data["DataRegionName"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.InvalidActionControlInPageHeaderFooter:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.InvalidActionControlInPageHeaderFooter, e.Data["Name"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.InvalidCustomDataDataGrouping:
					return new ReportException(
						AssemblyResources.CommonResources.InvalidCustomDataDataGrouping,
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.InvalidDataRegionDataSetName:
					// The "DataRegionType" entry is compared with typeof(FixedPage).Name, which is
					// the simple type name without a namespace, so a namespace-qualified value
					// would not match. A match produces the fixed-page message, which names only
					// the data set.
					if (null != e.Data["DataRegionType"] as string && 
						e.Data["DataRegionType"] as string == typeof(PageReportModel.FixedPage).Name)
					{
						return new ReportException(
							string.Format(AssemblyResources.CommonResources.InvalidFixedPageDataSetName, e.Data["DataSetName"]),
							e
							);
					}
					// For any other data region type, the message names both the region and the
					// data set it refers to.
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.InvalidDataRegionDataSetName, e.Data["DataRegionName"], e.Data["DataSetName"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.InvalidDataRegionName:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.InvalidDataRegionName, e.Data["DataRegionName"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.InvalidToggleControlInPageHeaderFooter:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.InvalidToggleControlInPageHeaderFooter, e.Data["Name"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.InvalidToggleItemReference:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.InvalidToggleItemReference, e.Data["Name"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.InvalidUserSortSortExpressionNoScope:
					return new ReportException(
						AssemblyResources.CommonResources.InvalidUserSortSortExpressionNoScope,
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.InvalidUsingPageNumberReference:
					// The cast array is passed as the format arguments, so each element fills one
					// placeholder in order. If the entry is not a string array, the cast throws
					// InvalidCastException.
					return new ReportException(
						String.Format(AssemblyResources.CommonResources.InvalidUsingPageNumberReference, (string[])e.Data["resourceArgs"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.InvalidUsingReportItemReference:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.InvalidUsingReportItemReference, e.Data["Name"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.MissingRequiredElement:
					// The owner element is inserted first and the missing element second.
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.MissingRequiredElement, e.Data["owner"], e.Data["missingElement"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.MissingRequiredConnectionString:
					// A missing connection string is reported in the data-binding shape: the
					// DataBindingFailed category, the shared data-binding caption, and a detail
					// that names the data source.
					return new ReportException(
                        ReportProcessingError.DataBindingFailed,
                        AssemblyResources.CommonResources.ReportException_DataBindingFailed,
                        string.Format(AssemblyResources.CommonResources.MissingRequiredConnectionString, e.Data["DataSourceName"]),
                        e
                    );
                case Rdl.Validation.ValidationReportException.ErrorCodes.OverflowHeightTooSmall:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.OverflowHeightTooSmall, e.Data["OverflowName"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.OverflowWidthTooSmall:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.OverflowWidthTooSmall, e.Data["OverflowName"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.ReportItemExpressionReferenceMustBeInScope:
					// Both report-item reference cases insert the referencing component first and
					// the referenced item second.
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.ReportItemExpressionReferenceMustBeInScope, e.Data["componentName"], e.Data["referencedReportItem"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.ReportItemExpressionReferenceShouldNotContainOtherReferences:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.ReportItemExpressionReferenceShouldNotContainOtherReferences, e.Data["componentName"], e.Data["referencedReportItem"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.InvalidGroupingName:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.InvalidGroupingName, e.Data["groupName"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.InvalidGroupingParent:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.InvalidGroupingParent, e.Data["groupName"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.DataRegionWithNoGrouping:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.DataRegionWithNoGrouping, e.Data["region"]),
						e
					);
                case Rdl.Validation.ValidationReportException.ErrorCodes.InvalidFieldElement:
                    // An invalid field element also uses the data-binding shape, with the field
                    // and its data set as detail arguments.
                    return new ReportException(
                        ReportProcessingError.DataBindingFailed,
                        AssemblyResources.CommonResources.ReportException_DataBindingFailed,
                        string.Format(AssemblyResources.CommonResources.InvalidFieldElement, e.Data["Field"], e.Data["DataSet"]),
                        e
                    );
                default:
                    // Validation codes not listed here keep their own message and are classified
                    // as InvalidReport.
                    return new ReportException(e.Message, e)
                    {
                        ErrorCode = ReportProcessingError.InvalidReport
                    };
            }
		}

		#endregion

        #region DataSetProviderException

        /// <summary>
        /// Returns exception based on DataSetProviderException.
        /// </summary>
        /// <param name="e">DataSetProviderException.</param>
        /// <returns>Report exception.</returns>
        public static ReportException DataSetProviderException(BI.Data.DataProviders.DataSet.DataSetProviderException e)
        {
			// As with the other direct provider entry points, an empty data set name is passed
			// because none is known here.
			return new ReportException(
				ReportProcessingError.DataBindingFailed,
				GetDataSetProviderMessage(e, ""),
				e
			);
        }

        /// <summary>
        /// NoData and NoTables share one message. A missing main table has its own message. Other
        /// codes return the provider's message unchanged.
        /// </summary>
        private static string GetDataSetProviderMessage(BI.Data.DataProviders.DataSet.DataSetProviderException e, string dataSet)
        {
            string msg;
            switch (e.ErrorCode)
            {
                case BI.Data.DataProviders.DataSet.DataSetProviderException.ErrorCodes.NoData:
                case BI.Data.DataProviders.DataSet.DataSetProviderException.ErrorCodes.NoTables:
                    msg = string.Format(AssemblyResources.CommonResources.DataSetProviderException_NoData, dataSet);
                    break;

                case BI.Data.DataProviders.DataSet.DataSetProviderException.ErrorCodes.NotSpecifiedMainTable:
                    msg = string.Format(AssemblyResources.CommonResources.DataSetProviderException_NotSpecifiedMainTable, dataSet);
                    break;

                default:
                    msg = e.Message;
                    break;
                
            }

            return msg;
        }

        #endregion

        #region ObjectProviderException

        /// <summary>
		/// Returns exception based on ObjectException.
        /// </summary>
        /// <param name="e">ObjectException.</param>
        /// <returns>Report exception.</returns>
        [Obsolete("This method will be removed and must not be used outside.")]
        public static ReportException ObjectProviderException(BI.Data.DataProviders.ObjectDataSource.ObjectProviderException e)
        {
			// The object provider message is built with an empty data set name and the
			// DataBindingFailed category.
			return new ReportException(
                ReportProcessingError.DataBindingFailed,
                GetObjectProviderMessage(e, ""),
				e
			);
        }

        /// <summary>
        /// Three lookup failures (table, option and method not found) share the no-data message,
        /// while an invalid method uses the command-text-invalid resource.
        /// </summary>
        private static string GetObjectProviderMessage(BI.Data.DataProviders.ObjectDataSource.ObjectProviderException e, string dataSet)
        {
            string msg;
            switch (e.ErrorCode)
            {
                case BI.Data.DataProviders.ObjectDataSource.ObjectProviderException.ErrorCodes.TableNotFound:
                case BI.Data.DataProviders.ObjectDataSource.ObjectProviderException.ErrorCodes.OptionNotFound:
                case BI.Data.DataProviders.ObjectDataSource.ObjectProviderException.ErrorCodes.MethodNotFound:
                    msg = string.Format(AssemblyResources.CommonResources.ObjectProviderException_NoData, dataSet);
                    break;

                case BI.Data.DataProviders.ObjectDataSource.ObjectProviderException.ErrorCodes.MethodIsNotValid:
                    msg = string.Format(AssemblyResources.CommonResources.ObjectProvider_CommandTextInvalid, dataSet);
                    break;

                default:
                    msg = e.Message;
                    break;
                
            }

            return msg;
        }

        #endregion

        #region SharedDataSourceException

 		#region DataProviderException

        /// <summary>
        /// Returns exception based on DataException and exception data.
        /// </summary>
        /// <param name="dataException">System.Data.DataException.</param>
        /// <returns>Report exception.</returns>
        [Obsolete("This method will be removed and must not be used outside.")]
        public static Exception DataProviderException(System.Data.DataException dataException)
		{
			// The exception is dispatched on its runtime type. The typed XML and JSON cases are
			// tried before the Excel case, which matches by name. Anything else, including a plain
			// DataException, becomes InvalidData through InvalidDataException.
			switch(dataException)
			{
				case BI.Data.DataProviders.Xml.XmlDataProviderException xmlDataProviderException:
					// The XML case builds its result inline with an empty data set name, while the
					// JSON case delegates to JsonDataProviderException, which produces the same
					// shape.
					return new ReportException(
						ReportProcessingError.DataBindingFailed,
						GetXmlDataProviderMessage(xmlDataProviderException, ""),
						xmlDataProviderException
					);

				case BI.Data.DataProviders.Json.JsonDataProviderException jsonDataProviderException:
                    return JsonDataProviderException(jsonDataProviderException);

				// Only the simple runtime type name is compared, so any DataException subclass
				// named ExcelDataProviderException, in any namespace, is routed to the Excel
				// converter.
				case System.Data.DataException e when e.GetType().Name == "ExcelDataProviderException":
					return ExcelDataProviderException(dataException);

				default:
					return InvalidDataException(dataException);
            }
        }

		#region ReportStoreException
		/// <summary>
        /// Returns exception based on ReportStoreException.
		/// </summary>
		/// <param name="e">ReportStoreException.</param>
		/// <returns>ReportException.</returns>
		public static ReportException ReportStoreException(ReportStoreException e)
		{
			// The switch uses e.Code through the Errors alias declared with the usings. All four
			// library lookup failures become InvalidLibrary, and each names the library, report
			// item or report part from e.Data.
			switch(e.Code)
			{
				case Errors.LibraryNotFound:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.LibraryNotFound, e.Data["Library"]),
						e
					)
					{
						ErrorCode = ReportProcessingError.InvalidLibrary
					};
				case Errors.ReferencesNotFound:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.LibraryReferenceNotFound, e.Data["Library"]),
						e
					)
					{
						ErrorCode = ReportProcessingError.InvalidLibrary
					};
				case Errors.ReportItemNotFound:
					// The item that is missing is inserted first and the report part expected to
					// contain it second.
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.LibraryReportItemNotFound, e.Data["ReportItem"], e.Data["ReportPart"]),
						e
					)
					{
						ErrorCode = ReportProcessingError.InvalidLibrary
					};
				case Errors.ReportPartNotFound:
					return new ReportException(
						string.Format(AssemblyResources.CommonResources.LibraryReportPartNotFound, e.Data["ReportPart"]),
						e
					)
					{
						ErrorCode = ReportProcessingError.InvalidLibrary
					};
				default:
					// Unknown store codes keep the store's message and become InternalError.
					return new ReportException(
						e.Message,
						e
					)
					{
						ErrorCode = ReportProcessingError.InternalError
					};
			}
		}
		#endregion

		/// <summary>
		/// This is the fallback of DataProviderException. It accepts any Exception, keeps its
		/// message and inner exception, and assigns the InvalidData category.
		/// </summary>
		internal static Exception InvalidDataException(System.Exception e)
		{
			return new ReportException(e.Message, e)
			{
				ErrorCode = ReportProcessingError.InvalidData
			};
		}

		/// <summary>
		/// In the XML helper, a source that was not found and a document that failed to load share
		/// the not-accessible message. Every message is formatted with the data set name, which is
		/// empty when called from DataProviderException.
		/// </summary>
		private static string GetXmlDataProviderMessage(BI.Data.DataProviders.Xml.XmlDataProviderException e, string dataSet)
		{
            string msg;
            switch (e.ErrorCode)
            {
                case BI.Data.DataProviders.Xml.XmlDataProviderException.ErrorCodes.SourceNotFound:
                case BI.Data.DataProviders.Xml.XmlDataProviderException.ErrorCodes.FailedToLoadDocument:
                    msg = string.Format(AssemblyResources.CommonResources.XmlDataProviderException_DataSourceIsNotAccessible, dataSet);
                    break;
                case BI.Data.DataProviders.Xml.XmlDataProviderException.ErrorCodes.InvalidKeyInConnectionString:
                    msg = string.Format(AssemblyResources.CommonResources.InvalidKeyInConnectionString, dataSet, e.Data["Key"]);
                    break;
                case BI.Data.DataProviders.Xml.XmlDataProviderException.ErrorCodes.CommandTextIsEmpty:
                    msg = string.Format(AssemblyResources.CommonResources.XmlDataProviderException_CommandTextIsEmpty, dataSet);
                    break;
                case BI.Data.DataProviders.Xml.XmlDataProviderException.ErrorCodes.DataIsInvalid:
                    msg = string.Format(AssemblyResources.CommonResources.XmlDataProviderException_XmlDataIsInvalid, dataSet);
                    break;
                default:
                    msg = e.Message;
                    break;
            }
            return msg;
        }
        #endregion

        #endregion

		#region DataBindingFailed

		/// <summary>
        /// Returns report exception based on DataBindingException.
        /// </summary>
        /// <param name="dataBindingException">DataBindingException.</param>
        /// <returns>Report exception.</returns>
        internal static Exception DataBindingFailed(ActiveReports.Rendering.DataProcessing.DataBindingException dataBindingException)
		{
			// The result uses the data-binding shape: the DataBindingFailed category, the shared
			// caption resource, and a detail message derived either from the inner provider
			// exception or from the binding error code.
			return new ReportException(
				ReportProcessingError.DataBindingFailed,
				AssemblyResources.CommonResources.ReportException_DataBindingFailed,
				GetDetailsMessage(dataBindingException),
				dataBindingException
			);
		}

		private static string GetDetailsMessage(ActiveReports.Rendering.DataProcessing.DataBindingException exception)
		{
            // The type of the inner exception decides the detail text. Each provider helper
            // receives the DataSet name from the binding exception, so its message identifies the
            // failing data set. A null InnerException matches no type pattern and falls through to
            // GetErrorMessage. The Excel case is matched by type name after the typed cases.
            switch (exception.InnerException)
            {
                case BI.Data.DataProviders.Xml.XmlDataProviderException xmlDataProviderException:
                    return GetXmlDataProviderMessage(xmlDataProviderException, exception.DataSet);
                case BI.Data.DataProviders.Json.JsonDataProviderException jsonDataProviderException:
                    return GetJsonDataProviderMessage(jsonDataProviderException, exception.DataSet);
                case BI.Data.DataProviders.ObjectDataSource.ObjectProviderException objectProviderException:
                    return GetObjectProviderMessage(objectProviderException, exception.DataSet);
                case BI.Data.DataProviders.DataSet.DataSetProviderException dataSetProviderException:
                    return GetDataSetProviderMessage(dataSetProviderException, exception.DataSet);
                case System.Data.DataException dataException when dataException.GetType().Name == "ExcelDataProviderException":
                    return GetExcelDataProviderMessage(dataException, exception.DataSet);
                default:
                    return GetErrorMessage(exception);
            }
		}

		/// <summary>
		/// This is used when the inner exception is not a recognized provider exception.
		/// OpenDataSourceFailed and any unlisted code produce the same generic message, while a
		/// failure reading the first record also names the field.
		/// </summary>
		private static string GetErrorMessage(ActiveReports.Rendering.DataProcessing.DataBindingException exception)
		{
            switch (exception.ErrorCode)
            {
                case ActiveReports.Rendering.DataProcessing.DataBindingException.ErrorCodes.OpenDataSourceFailed:
                    return string.Format(AssemblyResources.CommonResources.DataBindingException, exception.DataSet);
                case ActiveReports.Rendering.DataProcessing.DataBindingException.ErrorCodes.OpenConnectionFailed:
                    return string.Format(AssemblyResources.CommonResources.DataBindingException_OpenConnectionFailed, exception.DataSet);
                case ActiveReports.Rendering.DataProcessing.DataBindingException.ErrorCodes.ReadingFirstRecordOfTableFailed:
                    return string.Format(AssemblyResources.CommonResources.DataBindingException_FieldDataReadingFailed, exception.DataSet, exception.Field);
                default:
                    return string.Format(AssemblyResources.CommonResources.DataBindingException, exception.DataSet);
            }
		}
		#endregion
	}
}
