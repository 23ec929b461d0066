namespace GrapeCity.ActiveReports.Core.Export.Word.Settings
{
	/// <summary>
	/// Representing the versions of the application needed to open the document.
	/// </summary>
	public enum DocumentCompatibilityVersion
	{
		/// <summary>
		/// Used for Word 2007.
		/// </summary>
		Word2007 = 13,

		/// <summary>
		/// Used for Word 2010.
		/// </summary>
		Word2010 = 14,

		/// <summary>
		/// Used for Word 2013.
		/// </summary>
		Word2013 = 15,
	}
}
