namespace GrapeCity.ActiveReports.Export.Word.Page
{
	/// <summary>
	/// Whether the Word export embeds the fonts it uses into the document (Auto leaves it to the export).
	/// </summary>
	public enum FontEmbeddingMode
	{
		Auto,
		True,
		False
	}
}
