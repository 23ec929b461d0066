namespace GrapeCity.ActiveReports.Extensibility.Rendering.Components
{
	/// <summary>
	/// Represens Header Band of a List
	/// </summary>
	public interface IHeaderBand : IBand
	{
		/// <summary>
		/// Identifies whether a band has to be printed only on the first page or should be repeated in all subsequent pages
		/// </summary>
		bool RepeatOnNewPage { get; }
	}
}
