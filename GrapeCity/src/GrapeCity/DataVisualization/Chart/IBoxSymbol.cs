namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Represents a special symbol that has a rectangular box.
	/// </summary>
	public interface IBoxSymbol : ISymbol
	{
		/// <summary>
		/// The box.
		/// </summary>
		IRectangleShape box { get; }
	}
}
