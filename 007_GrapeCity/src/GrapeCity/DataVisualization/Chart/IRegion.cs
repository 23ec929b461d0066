namespace GrapeCity.DataVisualization.Chart
{
	/// <summary>
	/// Region of a kind given by its type, with value equality.
	/// </summary>
	public interface IRegion : System.IEquatable<IRegion>
	{
		RegionType type { get; }
	}
}
