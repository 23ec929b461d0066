namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represent a Footer band
	/// </summary>
	public interface IFooterBand : IBand
	{
		/// <summary>
		/// Identifies whether the band should be repeated on each new page.
		/// </summary>
		bool RepeatOnNewPage { get; }

		/// <summary>
		/// Identifies whether the footer should be printed at the bottom of the page after the page footer.
		/// </summary>
		bool PrintAtBottom { get; }
	}
}
