/*
 * Strips TargetInvocationException layers, such as those MethodInfo.Invoke adds in CallMethod, and
 * stops at the first exception of another type or at a wrapper with no inner exception.
 */
using System;
using System.Reflection;

namespace GrapeCity.ActiveReports.VisualStudio.Tools;

public static class ExceptionExtensions
{
	public static Exception GetActualException(this Exception ex)
	{
		while (ex is TargetInvocationException && ex.InnerException != null)
		{
			ex = ex.InnerException;
		}

		return ex;
	}
}
