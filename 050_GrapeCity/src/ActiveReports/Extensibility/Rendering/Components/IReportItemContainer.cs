using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Describes a container that holds report items.
	/// </summary>
	public interface IReportItemContainer
	{
		/// <summary>
		/// A list of sub report items.
		/// </summary>
		IEnumerable<IReportItem> ReportItems { get; }
	}
}
