using GrapeCity.ActiveReports.Layout;

namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represents a content of a list.
	/// </summary>
	public interface IListContent : IReportItem, IReportItemContainer, IGroup, ISectionRegion
	{
		/// <summary>
		/// If bandedList bounds to page does not have enough white space for the IListContent, ConsumeWhiteSpace property is True and IListContent overflow property is False(default)
		/// Then the bandedList whitespace is shown instead of IListContent whole renderer tree.
		/// </summary>
		bool ConsumeWhiteSpace { get; }
	}
}
