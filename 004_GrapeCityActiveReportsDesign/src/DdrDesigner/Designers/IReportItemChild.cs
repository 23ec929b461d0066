using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	/// <summary>
	/// Hidden from editor completion although the interface is public.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IReportItemChild : IComponent
	{
		/// <summary>
		/// Gets the parent ReportItem of the child.
		/// </summary>
		PageReportModel.ReportItem Parent { get; }
	}
}
