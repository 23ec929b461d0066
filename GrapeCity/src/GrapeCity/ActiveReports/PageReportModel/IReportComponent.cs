using System.ComponentModel;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// A component of a report definition, held by a container.
	/// </summary>
	public interface IReportComponent : IComponent
	{
		/// <summary>
		/// The container that holds the component.
		/// </summary>
		IReportComponentContainer Parent { get; set; }
	}
}
