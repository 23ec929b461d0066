namespace GrapeCity.ActiveReports.Core.Export.Word.Settings
{
	/// <summary>
	/// Determines how fonts used in rendered document should be embedded.
	/// </summary>
	public enum FontsEmbeddingMode
	{
		/// <summary>
		/// Used to embed none fonts.
		/// </summary>
		None = 0,

		/// <summary>
		/// Used to embed all fonts.
		/// </summary>
		All = 1
	}
}
