namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Describes a report item that can have overflow.
	/// </summary>
	public interface IOverflowItem : IReportItem
	{
		/// <summary>
		/// Overflow name of the element.
		/// </summary>
		string OverflowName { get; }
	}
}
