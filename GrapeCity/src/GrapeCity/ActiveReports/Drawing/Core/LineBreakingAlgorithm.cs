namespace GrapeCity.ActiveReports.Drawing.Core
{
	/// <summary>
	/// How the text layout breaks lines: by the Unicode rules, or the older way that breaks at spaces.
	/// </summary>
	public enum LineBreakingAlgorithm
	{
		Unicode,
		Legacy
	}
}
