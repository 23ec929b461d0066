using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Whether item size is fixed or depends on content
	/// </summary>
	public interface IFixedSizeItem
	{
		/// <summary>
		/// Width of fixed page
		/// </summary>
		Length FixedWidth { get; }
		/// <summary>
		/// Height of fixed page
		/// </summary>
		Length FixedHeight { get; }
	}
}
