/*
 * Declares resolving a Parameter's values; each use raises an obsolete warning.
 */
using System;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	[Obsolete("To be removed in the next version.")]
	public interface IParameterInfo
	{
		void ResolveParameterValues(Parameter parameter);
	}
}
