using System;
using System.Resources;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// The exception thrown in the case where incorrect report data is encountered during validation.
	/// </summary>
	[Serializable]
	public class InvalidBooleanExpressionException : Exception
	{
		/// <exclude />
		public InvalidBooleanExpressionException()
			: base()
		{
		}

		/// <exclude />
		public InvalidBooleanExpressionException(string message)
			: base(message)
		{
		}

		/// <exclude />
		public InvalidBooleanExpressionException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <exclude />
		protected InvalidBooleanExpressionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}

	/// <summary>
	/// Signals that the value does not meet the length constraint specifications.
	/// </summary>
	[Serializable]
	public class InvalidLengthException : Exception
	{
		/// <exclude />
		public InvalidLengthException()
			: base()
		{
		}

		/// <exclude />
		public InvalidLengthException(string message)
			: base(message)
		{
		}

		/// <exclude />
		public InvalidLengthException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <exclude />
		protected InvalidLengthException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
