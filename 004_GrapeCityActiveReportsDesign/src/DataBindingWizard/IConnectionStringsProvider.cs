using System.Collections.Generic;
using System.Configuration;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard
{
	/// <summary>
	/// Provides connection strings for the specified project.
	/// </summary>
	public interface IConnectionStringsProvider
	{
		/// <summary>
		/// Gets the read-only collection of connection strings.
		/// </summary>
		/// <returns>Read-only collection of connection strings</returns>
		IReadOnlyCollection<ConnectionStringSettings> GetConnectionStrings();
	}
}
