using System;

namespace GrapeCity.ActiveReports.Core.Rendering.ReportParameters
{
	/// <summary>
	/// Parameter Type
	/// </summary>
	public enum ParameterType
	{
		/// <summary>Boolean Type</summary>
		Boolean = 0,
		/// <summary>Date Time Type</summary>
		DateTime = 1,
		/// <summary>Integer Type</summary>
		Integer = 2,
		/// <summary>Floating Point Type</summary>
		Float = 3,
		/// <summary>String Type</summary>
		String = 4
	}
}
