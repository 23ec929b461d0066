namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// The kind of error a <see cref="ReportException"/> reports (its ErrorCode).
	/// </summary>
	public enum ReportProcessingError
	{
		InternalError,
		InvalidReport,
		InvalidData,
		InvalidLibrary,
		InvalidSharedDataSource,
		InvalidQueryParameters,
		InvalidDataTypeForParameter,
		NoDataSets,
		DataSetNotFound,
		DataSetNotSpecified,
		DataBindingFailed,
		DataProcessing_InvalidFilterExpression,
		DataProcessing_InvalidGroupingExpression,
		DataProcessing_InvalidSortingExpression,
		BlankValueAssignedToNonBlankParameter,
		NullValueAssignedToNonNullableParameter,
		CyclicParameter,
		ParameterNotValidated,
		ParameterValueIsNotValid,
		CyclicSubreportReferences,
		SubreportNotFound,
		InfinitePages,
		PrinterNotSupport,
		ScriptCompilationFailed,
		ScriptError
	}
}
