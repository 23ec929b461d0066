using System.Diagnostics.CodeAnalysis;

namespace GrapeCity.ActiveReports.Core.Scripting
{
	/// <summary>
	/// Error severity
	/// </summary>
	public enum Severity
	{
		/// <summary>
		/// Only information, will not participate in compilation process as error.
		/// May be used as annotation.
		/// </summary>
		Info = 1,
		/// <summary>
		/// Will not participate in compilation process as error, should be fixed to proper state.
		/// </summary>
		Warning = 2,
		/// <summary>
		/// Compilation error.
		/// </summary>
		Error = 3
	}
}
