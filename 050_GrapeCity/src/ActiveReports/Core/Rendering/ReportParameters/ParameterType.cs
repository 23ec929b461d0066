/*
 * Parameter value types, with fixed values from 0 to 4.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	public enum ParameterType
	{
		Boolean = 0,
		DateTime = 1,
		Integer = 2,
		Float = 3,
		String = 4,
	}
}
