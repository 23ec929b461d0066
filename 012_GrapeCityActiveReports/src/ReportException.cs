using GrapeCity.ActiveReports.ReportsCore.AssemblyResources;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Serves as a base for exceptions thrown while loading and processing reports.
	/// </summary>
	[Serializable]
	public class ReportException : ApplicationException
	{

		/// <summary>
		/// Initializes a new instance of the ReportException class.
		/// </summary>
		public ReportException()
		{
			// Every constructor stores an error code because the ErrorCode getter parses this
			// entry and fails when it is missing.
			this.Data["ErrorCode"] = ReportProcessingError.InvalidReport.ToString();
		}

		/// <summary>
		/// Initializes a new instance of the ReportException class with message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public ReportException(string message) : base(message)
		{
			this.Data["ErrorCode"] = ReportProcessingError.InvalidReport.ToString();
		}

		/// <summary>
		/// Initializes a new instance of the ReportException class with a specified error message and a reference to
		/// the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The error message that explains the reason for the exception.</param>
		/// <param name="innerException">
		/// The exception that is the cause of the current exception. If the innerException parameter is not null, the
		/// current exception is raised in a catch block that handles the inner exception.
		/// </param>
		public ReportException(string message, Exception innerException) : base(message, innerException)
		{
			this.Data["ErrorCode"] = ReportProcessingError.InvalidReport.ToString();
		}

		/// <summary>
		/// details is stored next to the code so callers get more than the general message.
		/// </summary>
		internal ReportException(ReportProcessingError errorCode, string message, string details, Exception innerException) : this(errorCode, message, innerException)
		{
			this.Data["Details"] = details;
		}

		internal ReportException(ReportProcessingError errorCode, string message, Exception innerException) : base(message, innerException)
		{
			this.Data["ErrorCode"] = errorCode.ToString();
		}

		/// <summary>
		/// Initializes a new instance of the ReportException class with serialized data.
		/// </summary>
		/// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
		protected ReportException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Gets or sets the error code.
		/// </summary>
		public ReportProcessingError ErrorCode
		{
			get
			{
				// The code is kept as a string in Data so it stays a simple serializable value.
				return (ReportProcessingError)Enum.Parse(typeof(ReportProcessingError), this.Data["ErrorCode"].ToString());
			}
			set
			{
				this.Data["ErrorCode"] = value.ToString();
			}
		}

		/// <summary>
		/// Gets or sets the error data.
		/// </summary>
		public string[] ErrorData
		{
			get
			{
				return (string[])this.Data["ErrorData"];
			}
			set
			{
				this.Data["ErrorData"] = value;
			}
		}

		/// <summary>
		/// Converts system exceptions caught during data processing to ReportException.
		/// </summary>
		public static ReportException DataProcessingException(InvalidVariantOperationException e)
		{
			(var errorCode, var errorDetails) = BuildErrorMessage(e);
			return new ReportException(errorCode, CommonResources.DataEngineErrorOccurred, errorDetails, e);
		}

		/// <summary>
		/// Builds an error message when an exception is thrown during the evaluation of an expression.
		/// </summary>
		/// <param name="ex">The invalid variant operation exception.</param>
		/// <returns>An error message.</returns>
		private static (ReportProcessingError, string) BuildErrorMessage(InvalidVariantOperationException ex)
		{
			// Without an operation name or operands there is nothing to describe, so the
			// exception's own message is used.
			if (String.IsNullOrEmpty(ex.OperationName) || ex.Operands.Count==0)
			{
				return (ReportProcessingError.InternalError, ex.Message);
			}

			// Only the first error operand matters: the loop returns on its first pass, and the
			// message depends only on the "Stage" entry.
			foreach (VariantError variantError in ex.Operands.Where(operand => operand.IsError).Select(o => o.ErrorValue))
			{
				var stage = ex.Data.Contains("Stage") ? ex.Data["Stage"].ToString() : string.Empty;
				switch (stage)
				{
					case "Grouping":
						return ( ReportProcessingError.DataProcessing_InvalidGroupingExpression, CommonResources.ReportException_GroupingExpressionEvaluationError);
					case "Sorting":
						return ( ReportProcessingError.DataProcessing_InvalidSortingExpression, CommonResources.ReportException_SortingExpressionEvaluationError);
					case "Filter":
						return (ReportProcessingError.DataProcessing_InvalidFilterExpression, CommonResources.ReportException_FilterExpressionEvaluationError);
					default:
						return (ReportProcessingError.InternalError, CommonResources.ReportException_ExpressionEvaluationError);
				}
			}

			// Reached only when no operand carries an error.
			var errorMessage = new StringBuilder();
			errorMessage.Append(CommonResources.EvaluationOperationFailureMessage);
			errorMessage.Append(" " + CommonResources.EvaluationOperationName + ": " + ex.OperationName + ".");
			return (ReportProcessingError.InternalError, errorMessage.ToString());
		}

		/// <summary>
		/// Converts InvalidOperationException caught during data processing to ReportException.
		/// </summary>
		internal static ReportException InvalidOperationException(InvalidOperationException e)
		{
			var error = BuildErrorMessage(e);
			// This always throws; the return type just lets callers write "throw
			// ReportException.InvalidOperationException(e)".
			throw new ReportException(ReportProcessingError.InternalError, error, error, e);
		}

		/// <summary>
		/// Builds an error message when an InvalidOperationException is thrown during the evaluation of an expression.
		/// </summary>
		/// <param name="ex">The invalid operation exception.</param>
		/// <returns>An error message.</returns>
		private static string BuildErrorMessage(InvalidOperationException ex)
		{
			// This exact message text is mapped to a localized resource; any other message passes
			// through unchanged.
			if (ex.Message == "Group cannot be set for TablixMember with ancestor detail group.")
			{
				return CommonResources.InvalidTablixMemberGroupDetailAncestor;
			}
			else
			{
				return ex.Message;
			}
		}
	}
}
