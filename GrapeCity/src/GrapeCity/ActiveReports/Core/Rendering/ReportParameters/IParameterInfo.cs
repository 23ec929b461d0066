using System;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	/// <summary>
	/// Parameter Base named set values
	/// </summary>
	[Obsolete("To be removed in the next version.")]
	public interface IParameterInfo
	{
		/// <summary>
		/// Resolves parameter's value object based on the data in the data table
		/// </summary>
		void ResolveParameterValues(Parameter parameter);
	}
}
