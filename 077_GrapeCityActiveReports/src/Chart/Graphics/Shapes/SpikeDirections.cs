namespace GrapeCity.ActiveReports.Chart.Graphics.Shapes
{
	/// <summary>
	/// Both values are fixed explicitly, so reordering the members does not change the numbers
	/// already stored or compared.
	/// </summary>
	internal enum SpikeDirections
	{
		/// <summary>
		/// Up direction
		/// </summary>
		Up = 0,
		/// <summary>
		/// Down direction
		/// </summary>
		Down = 1,
	}
}
