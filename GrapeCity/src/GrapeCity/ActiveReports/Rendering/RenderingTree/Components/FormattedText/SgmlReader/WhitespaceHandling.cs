namespace GrapeCity.ActiveReports.Rendering.RenderingTree.Components.FormattedText.SgmlReader
{
	/// <summary>
	/// Values used to control whitespace returned from Read.
	/// </summary>
	public enum WhitespaceHandling
	{
		/// <summary>Return all significant and insignificant whitespace</summary>
		All,
		/// <summary>Return only significant whitespace</summary>
		Significant,
		/// <summary>Return no whitespace</summary>
		None
	};
}
