namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// A placeholder containing a set of ReportItems.
	/// </summary>
	public interface IContentPlaceHolder : IReportItemContainer, IReportItem
	{
		/// <summary>
		/// If bandedList bounds to page does not have enough space for the ContentPlaceHolder, ConsumeWhiteSpace property is True and ContentPlaceHolder OBJECT Overflow property is False(default)
		/// Then the bandedList whitespace is shown instead of placeholder.
		/// </summary>
		bool ConsumeWhiteSpace { get; }
	}
}
