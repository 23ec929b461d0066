namespace GrapeCity.ActiveReports.Chart.Graphics
{
	/// <summary>
	/// The direction of a backdrop's two-color gradient fill.
	/// </summary>
	public enum GradientType
	{
		Vertical,
		Horizontal,
		DiagonalDown,
		DiagonalUp,
		FromCenter,
		FromCorner
	}
}
