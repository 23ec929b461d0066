/*
 * Builds report validation exceptions that carry an error code. The code is stored as its enum
 * name in Data["ErrorCode"] and parsed back by ErrorCode. The static builders each pick a code,
 * format a message (most of them from resource strings) and add their inputs to Data under named
 * keys, so callers can read the details without parsing the message. The class is serializable,
 * and the private constructor restores state through the base Exception.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Rdl.Validation;

namespace GrapeCity.ActiveReports.Rdl.Validation
{
	[Serializable]
	public sealed class ValidationReportException : Exception
	{
		/// <summary>
		/// Members are stored by name, not by number, so renaming one changes the stored text and
		/// Enum.Parse will then reject exceptions that were created with the old name.
		/// </summary>
		public enum ErrorCodes
		{
			CircularReferenceFromAnother,
			CircularReferenceToItself,
			MissingRequiredElement,
			InvalidUsingPageNumberReference,
			InvalidUserSortSortExpressionNoScope,
			ReportItemExpressionReferenceMustBeInScope,
			ReportItemExpressionReferenceShouldNotContainOtherReferences,
			BadReportItemName,
			InvalidActionControlInPageHeaderFooter,
			InvalidToggleControlInPageHeaderFooter,
			InvalidToggleItemReference,
			InvalidUsingReportItemReference,
			InvalidCustomDataDataGrouping,
			InvalidDataRegionDataSetName,
			InvalidDataRegionName,
			DataRegionMissingDataSetName,
			OverflowWidthTooSmall,
			OverflowHeightTooSmall,
			SubreportNotFound,
			InvalidGroupingName,
			InvalidGroupingParent,
      DataRegionWithNoGrouping
		}

    /// <summary>
    /// This reverses the ToString at the coded constructor. For example, the text
    /// "SubreportNotFound" parses back to ErrorCodes.SubreportNotFound.
    /// </summary>
    public ErrorCodes ErrorCode => 
      (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString());

		/// <summary>
		/// Constructor
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ValidationReportException() { }

		/// <summary>
		/// The code is stored as its name rather than the enum value, and ErrorCode depends on
		/// that.
		/// </summary>
		internal ValidationReportException(ErrorCodes errorCode, string message) : base(message) 
		{
      Data["ErrorCode"] = errorCode.ToString();
    }

		/// <summary>
		/// This sets only the message and stores no error code.
		/// </summary>
		internal ValidationReportException(string message)
			: base(message)
		{ }

		#region Unserialization

		/// <summary>
		/// The base constructor restores the message and the Data entries, including ErrorCode.
		/// </summary>
		private ValidationReportException(SerializationInfo info, StreamingContext context) 
			: base(info, context) { }

		#endregion

    #region Exception Builder

    /// <summary>
    /// The object initializer runs after the constructor, so Data holds both ErrorCode and Name.
    /// </summary>
    internal static ValidationReportException TextboxCircularReferenceToItself(String textboxName)
    {
      return new ValidationReportException(
        ErrorCodes.CircularReferenceToItself,
        string.Format(
          AssemblyResources.Resources.TextboxCircularReferenceToItself,
          textboxName)
        ) { Data = { ["Name"] = textboxName } };
    }

    /// <summary>
    /// The chain text goes into the message and into Data["circularChain"] unchanged.
    /// </summary>
    internal static ValidationReportException TextboxCircularReferenceFromAnother(String circularChain)
    {
      return new ValidationReportException(
        ErrorCodes.CircularReferenceFromAnother,
        string.Format(
          AssemblyResources.Resources.TextboxCircularReferenceFromAnother,
          circularChain)
        ) { Data = { ["circularChain"] = circularChain } };
    }

    internal static ValidationReportException MissingRequiredElement(string owner, string missingElement)
    {
      return new ValidationReportException(
        ErrorCodes.MissingRequiredElement,
        string.Format(
          AssemblyResources.Resources.MissingRequiredElement,
          owner, missingElement)
        ) { Data = { ["owner"] = owner, ["missingElement"] = missingElement } };
    }
    /// <summary>
    /// The array fills the format placeholders in order, so element 0 goes to {0}, element 1 to
    /// {1}, and so on. The array itself is stored in Data.
    /// </summary>
    internal static ValidationReportException InvalidUsingPageNumberReference(object[] resourceArgs)
    {
      return new ValidationReportException(
        ErrorCodes.InvalidUsingPageNumberReference,
        string.Format(
          AssemblyResources.Resources.InvalidUsingPageNumberReference,
          resourceArgs)
        ) { Data = { ["resourceArgs"] = resourceArgs } };
    }

    /// <summary>
    /// Unlike the other builders, this message is not taken from resources. A null name appears as
    /// "&lt;null&gt;" in the message, while Data["ReportName"] keeps the null.
    /// </summary>
    public static ValidationReportException SubreportNotFound(string reportName)
    {
      return new ValidationReportException(
        ErrorCodes.SubreportNotFound,
        "Subreport not found: " + (reportName ?? "<null>")
      ) { Data = { ["ReportName"] = reportName } };
    }


    /// <summary>
    /// InvalidGroupingParent uses the same Data key "groupName", so the two errors can only be told
    /// apart by ErrorCode.
    /// </summary>
    public static ValidationReportException InvalidGroupingName(string groupName)
    {
      return new ValidationReportException(
        ErrorCodes.InvalidGroupingName,
        string.Format(
          AssemblyResources.Resources.rsInvalidGroupingName, groupName)
      ) { Data = { ["groupName"] = groupName } };
    }

    public static ValidationReportException InvalidGroupingParent(string groupName)
    {
      return new ValidationReportException(
        ErrorCodes.InvalidGroupingParent,
        string.Format(
          AssemblyResources.Resources.rsInvalidGroupingParent, groupName)
      ) { Data = { ["groupName"] = groupName } };
    }

    internal static ValidationReportException DataRegionWithNoGrouping(string region)
    {
      return new ValidationReportException(
        ErrorCodes.DataRegionWithNoGrouping,
        string.Format(
          AssemblyResources.Resources.DataRegionWithNoGrouping,
          region)
      ) { Data = { ["region"] = region } };
    }

    #endregion
  }
}
