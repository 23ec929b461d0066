using System;
using System.Runtime.Serialization;
using GrapeCity.ActiveReports.Rendering.Properties;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	[Serializable]
	public class ReportParameterException : Exception
	{
		/// <summary>
		/// Error code for the exception.
		/// </summary>
		public enum ErrorCodes
		{
			/// <summary>
			/// A blank value has been assigned to the non-blank parameter.
			/// </summary>
			BlankValueAssignedToNonBlankParameter,
			/// <summary>
			/// Parameter has invalid data type.
			/// </summary>
			InvalidDataTypeForParameter,
			/// <summary>
			/// A null value has been assigned to the non-nullable parameter.
			/// </summary>
			NullValueAssignedToNonNullableParameter,
			/// <summary>
			/// Invalid parameter value.
			/// </summary>
			ParameterValueIsNotValid,
			/// <summary>
			/// Parameter has not been validated before assigning value to parameter.
			/// </summary>
			ParameterNotValidated,
			/// <summary>
			/// Default value of the parameter depends on the value of itself.
			/// </summary>
			CyclicParameter,
		}

		/// <summary>
		/// Code for specific error.
		/// </summary>
		public ErrorCodes ErrorCode
		{
			get
			{
				// The code is read back by parsing the name stored in Data, so it must match an
				// ErrorCodes member name exactly, or Enum.Parse throws.
				return (ErrorCodes)Enum.Parse(typeof(ErrorCodes), Data["ErrorCode"].ToString());
			}
		}

		internal ReportParameterException(string message, ErrorCodes errorCode, string parameterName)
			: base(message)
		{
			// The code is kept as its name in the Data dictionary, not in a field, and the getter
			// parses that name back.
			Data["ErrorCode"] = errorCode.ToString();
			Data["Parameter"] = parameterName;
		}

		/// <summary>
		/// Serialization constructor. Nothing is read here because the code and parameter name come
		/// back with the Data dictionary.
		/// </summary>
		protected ReportParameterException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// An empty or null message falls back to the generic invalid-value text. NoErrors still
		/// yields ParameterValueIsNotValid, since an exception is being raised anyway.
		/// </summary>
		internal static ReportParameterException InvalidParameter(string parameterName, string errorMessage,
		                                                          ParameterValidationError reportParamValidationState)
		{
			return new ReportParameterException(string.IsNullOrEmpty(errorMessage) ? Resources.ReportParameterException_InvalidValue : errorMessage,
			                                    reportParamValidationState == ParameterValidationError.NoErrors ? 
												ErrorCodes.ParameterValueIsNotValid : GetErrorCode(reportParamValidationState), parameterName);
		}



		/// <summary>
		/// Maps each validation state to the error code of the same name. Any state not listed,
		/// such as one added later, throws InvalidOperationException instead of guessing a code.
		/// </summary>
		private static ErrorCodes GetErrorCode(ParameterValidationError validationState)
		{
			switch (validationState)
			{
				case ParameterValidationError.BlankValueAssignedToNonBlankParameter:
					return ErrorCodes.BlankValueAssignedToNonBlankParameter;
				case ParameterValidationError.InvalidDataTypeForParameter:
					return ErrorCodes.InvalidDataTypeForParameter;
				case ParameterValidationError.NullValueAssignedToNonNullableParameter:
					return ErrorCodes.NullValueAssignedToNonNullableParameter;
				case ParameterValidationError.ParameterValueIsNotValid:
					return ErrorCodes.ParameterValueIsNotValid;
				case ParameterValidationError.ParameterNotValidated:
					return ErrorCodes.ParameterNotValidated;
				default:
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Used when a parameter's default value depends on itself. The name goes into
		/// Data["Parameter"].
		/// </summary>
		internal static ReportParameterException Cyclic(string name)
		{
			var msg = Resources.ReportParameterException_CyclicDependency;
			return new ReportParameterException(msg, ErrorCodes.CyclicParameter, name);
		}
	}
}
