namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Gives the style sheet a report's controls take their named styles from (written from its
	/// callers: SectionReport implements it, its controls read it).
	/// </summary>
	internal interface IStyleSheetProvider
	{
		MivoVia.StyleSheet StyleSheet { get; }
	}
}
