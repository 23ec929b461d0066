using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace GrapeCity.ActiveReports.Rendering;

/// <summary>
/// Defines exceptions that occur during preparation of the rendering data for the paginator.
/// </summary>
[Serializable]
public class DataBuilderException : Exception
{
	/// <summary>
	/// Specifies errors that might occur during the data preparation.
	/// </summary>
	public enum ErrorCodes : byte
	{
		/// <summary>
		/// No data sets.
		/// </summary>
		NoDataSets = 0,

		/// <summary>
		/// Data set not specified.
		/// </summary>
		DataSetNotSpecified,

		/// <summary>
		/// Cannot find a referenced data set.
		/// </summary>
		DataSetNotFound,

		/// <summary>
		/// Unable to locate subreport.
		/// </summary>
		SubreportNotFound,

		/// <summary>
		/// Cyclic subreport references found.
		/// </summary>
		CyclicSubreportReferences,

		/// <summary>
		/// Subreport name not specified.
		/// </summary>
		SubreportNotSpecified
	}

	/// <summary>
	/// Gets the error code.
	/// </summary>
	public ErrorCodes ErrorCode => (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString());

	/// <summary>
	/// Each factory stores its name argument in Data under its own key, so handlers can read the
	/// value without parsing the message.
	/// </summary>
	internal static DataBuilderException SubreportNotSpecified(string subreport) => new($"Subreport name is not specified for subreport report item '{subreport}'.", ErrorCodes.SubreportNotSpecified){ Data = {["Subreport"] = subreport} };

	internal static DataBuilderException CyclicSubreportReferences() => new("Cyclic subreport references.", ErrorCodes.CyclicSubreportReferences);

	internal static DataBuilderException NoDataSets() => new("No data sets", ErrorCodes.NoDataSets);

	internal static DataBuilderException DataSetNotSpecified() =>
		new("DataSet name needs to be specified in the Fixed Page Layout settings.", ErrorCodes.DataSetNotSpecified);

	internal static DataBuilderException DataSetNotFound(string dataSetName) =>
		new("A DataSet '" + dataSetName + "' referenced in the report could not be found.", ErrorCodes.DataSetNotFound)
			{Data = {["DataSetName"] = dataSetName}};

	/// <summary>
	/// Returns the base Exception type, so callers must cast to reach ErrorCode.
	/// </summary>
	internal static Exception SubreportNotFound(string subreportReportName) =>
		new DataBuilderException($"Unable to locate subreport '{subreportReportName}'", ErrorCodes.SubreportNotFound)
		{
			Data = {["SubreportName"] = subreportReportName}
		};

	/// <summary>
	/// Instantiates the exception.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public DataBuilderException() { }

	/// <summary>
	/// The code is stored as its enum name in Data, so it travels with the exception data, and
	/// ErrorCode parses it back. An instance made with the public parameterless constructor has no
	/// such entry, and reading ErrorCode on it fails.
	/// </summary>
	private DataBuilderException(string message, ErrorCodes errorCode) :base(message) => Data["ErrorCode"] = errorCode.ToString();

	/// <inheritdoc />
	protected DataBuilderException(SerializationInfo info, StreamingContext context) : base(info, context)
	{
	}
}
