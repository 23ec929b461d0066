namespace GrapeCity.ActiveReports.Core.Document.Drawing.Gc
{
	/// <summary>
	/// Selection of line breaking algorithm
	/// </summary>
	public enum LineBreakingAlgorithm
	{
		/// <summary>
		/// Use the new algorithm based on the Unicode standard line breaking algorithm
		/// which is the best for tracking the text position
		/// Use it when layout is performed once and the further text position tracking is not needed
		/// </summary>
		Unicode,
		/// <summary>
		/// Use the old algorithm resembling the Direct2DRenderer behaviour (break lines on space only).
		/// Use it when it is needed to match exactly the break positions with the Direct2DRenderer 
		/// </summary>
		Legacy
	}
}
