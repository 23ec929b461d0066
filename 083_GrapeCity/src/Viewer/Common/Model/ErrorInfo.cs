/*
 * An error handler accepts either an exception or an ErrorInfo. ErrorState lists validation
 * states, with Ok as 0 and so the default.
 */
using System;
using System.ComponentModel;
using GrapeCity.Viewer.Common.Implementation;

namespace GrapeCity.Viewer.Common.Model
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IErrorHandler
	{
		void HandleError(Exception exception);
		void HandleError(ErrorInfo error);
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum ErrorState
	{
		Ok,
		ExpectValue,
		HasOutstandingDependencies,
		ValidationFailed,
		DynamicValuesUnavailable,
		Communicating,
		IsValidation
	}
}
